/*
 * Scene singleton that holds card data filled in the inspector. The first instance stores itself
 * in Instance and any later copy destroys its own GameObject. Unit.SetLevel indexes CardsLevelInfo
 * directly with level minus one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.U2D;

namespace SplashRoyale
{
    class EntityManager : MonoBehaviour
    {
        public static EntityManager Instance;

        public List<CardInfo> CardsInfo;
        public List<CardLevelInfo> CardsLevelInfo;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                DestroyImmediate(this.gameObject);
            }
        }
        
        public CardLevelInfo GetLevelInfo(int level)
        {
            // A level past the end of the list falls back to the first entry.
            if(level >= CardsLevelInfo.Count){
                return CardsLevelInfo[0];
            }
            return CardsLevelInfo[level];
        }

    }



}
