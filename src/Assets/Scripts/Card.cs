/*
 * Lets a hand card be dragged onto the arena and played there. Init fills the icon and cost from a
 * CardInfo. A drag may start only while that info is set, the game allows card dragging, the game
 * is running and no other card is being dragged. Beginning a drag raises the game's dragging flag
 * and shows the blocked zone for non-spell cards, and both cancel and drop clear these through
 * EndDrag. On drop, the pointer becomes a world point, Grid picks the spawn position, and a
 * successful spawn hands the card to the deck to be refilled.
 */
using inferno;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SplashRoyale
{
    /// <summary>
    /// A card in the player's hand, dragged onto the arena to spawn its entities
    /// </summary>
    [RequireComponent(typeof(DragAndDropElement))]
    public class Card : MonoBehaviour, IDragAndDropElementCanDrag, IDragAndDropBeginDragListener, IDragAndDropCancelListener, IDragAndDropDropListener
    {
        public Image Icon;
        public Text CostText;

        public CardInfo CardInfo { get; private set; }

        public void Init(CardInfo cardInfo)
        {
            CardInfo = cardInfo;
            Icon.sprite = cardInfo.Icon;
            CostText.text = cardInfo.Cost.ToString();
        }

        void OnEnable()
        {
            DragAndDropManager.Instance.Register(this);
        }

        void OnDisable()
        {
            DragAndDropManager.Instance.Unregister(this);
        }

        public bool CanDrag(DragAndDropManager manager, DragAndDropElement element)
        {
            GameManager game = GameManager.Instance;
            // IsDraggingCard limits dragging to one card at a time; OnBeginDrag sets it and
            // EndDrag clears it.
            return CardInfo != null && game.CanDrag && game.IsGameRunning && !game.IsDraggingCard;
        }

        public void OnBeginDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOverEnter, PointerEventData eventData)
        {
            // The card acts only when the dragged element is its own object.
            if (element.gameObject != gameObject)
                return;

            GameManager.Instance.IsDraggingCard = true;
            GameManager.Instance.BlockedZoneDisplayed = CardInfo.Type != GameConstants.CARD_TYPE.SPELL;
        }

        public void OnCancelDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOver, PointerEventData eventData)
        {
            if (element.gameObject != gameObject)
                return;

            EndDrag();
        }

        public void OnDrop(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver dropReceiver, DragAndDropReceiver[] receiversOver, PointerEventData eventData)
        {
            if (element.gameObject != gameObject)
                return;

            // The flags are cleared before the resource check, so a refused drop also ends the
            // drag.
            EndDrag();

            PlayerHuman player = GameManager.Instance.Player;
            if (!player.HasEnoughResources(CardInfo))
            {
                if (GameManager.Instance.AlertMessage != null)
                {
                    GameManager.Instance.AlertMessage.Show("Not enough resources");
                }
            }
            else
            {
                Camera camera = Camera.main;
                // The camera's y is passed as the depth, so the point is taken that far in front
                // of the camera.
                Vector3 worldPoint = camera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, camera.transform.position.y));
                Vector3 spawnPosition = Grid.Instance.GetSpawnPosition(CardInfo, worldPoint);
                // The card is swapped only when SpawnCard returns something, so a null result
                // leaves the hand as it was.
                if (player.SpawnCard(CardInfo, spawnPosition) != null)
                {
                    player.Deck.UseCard(this);
                }
            }
            element.ReturnToPlace();
        }

        void EndDrag()
        {
            GameManager.Instance.IsDraggingCard = false;
            GameManager.Instance.BlockedZoneDisplayed = false;
        }
    }
}
