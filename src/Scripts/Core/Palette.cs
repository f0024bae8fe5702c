using System;
using UnityEngine;

// // ASSET //
[Serializable]
[CreateAssetMenuAttribute]
public class Palette : ScriptableObject {

    // Must use colors, and no gradient, as we don't want every UI components to have to manage them.
	public Color Green;
    /// <summary>
    /// Unset colors keep the default Color, transparent black, until they are set in the asset.
    /// </summary>
    public Color FlashyGreen;
    public Color Emerald;
    public Color Orange;
	public Color Red;
	public Color Purple;
	public Color Brown;
    public Color Pale;
    public Color Yellow;
    public Color Coldgrey;
	public Color Blue;

	public Color Grey;

	public Color White;

}
