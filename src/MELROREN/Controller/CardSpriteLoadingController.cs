using System.Collections.Generic;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using UnityEngine;
using MELROREN.Properties;


namespace MELROREN.Controller
{
/// <summary>
/// Loads each card's head and full sprites at construction and serves them by sprite identifier.
/// </summary>
public class CardSpriteLoadingController : IController
{
	private class CardSpriteSet
	{
		public CardSpriteSet (Sprite[] sprites)
		{ 
			// A sheet with any other count leaves both sprites null, so the getters return null
			// for that card.
			if (sprites.Length != 2) 
			{ 
				Debug.LogErrorFormat ("CardSpriteSet sheets should contain 2 sprites, but found {0}", sprites.Length);
				return;
			}

			// Initialize head sprite
			HeadSprite = sprites.Find (x => x.name == "Head"); 

			// Initialize full sprite
			FullSprite = sprites.Find (x => x.name == "Full"); 

			// Log errors if sprites weren't found
			if (HeadSprite == null)
			{
				Debug.LogErrorFormat("CardSpriteSet should have a HeadSprite defined with name: {0}", "Head");
			}
			if (FullSprite == null)
			{
				Debug.LogErrorFormat("CardSpriteSet should have a FullSprite defined with name: {0}", "Full");
			}
		}

		public Sprite FullSprite { get; private set; }
		public Sprite HeadSprite { get; private set; }
	}


	/// <summary>
	/// Keyed by SpriteIdentifier, not by card name.
	/// </summary>
	private Dictionary<string, CardSpriteLoadingController.CardSpriteSet> _cardSprites = new Dictionary<string, CardSpriteSet> ();


	public CardSpriteLoadingController ()
	{
		List<string> cardNames = new List<string>(CardProperties.AllCardNames); 
		LoadSprites (cardNames.ToArray ()); 
	}


    public void Delete()
    {
    }


	public Sprite GetCardHeadSprite (string spriteIdentifier)
	{
		// An unknown identifier logs an error and yields null instead of throwing.
		if (!_cardSprites.ContainsKey (spriteIdentifier))
		{
			Debug.LogErrorFormat ("No sprite was found for {0}.", spriteIdentifier);
			return null;
		}
		CardSpriteSet sprites = _cardSprites [spriteIdentifier];
		return sprites.HeadSprite; 
	}


	public Sprite GetCardFullSprite (string spriteIdentifier)
	{
		if (!_cardSprites.ContainsKey (spriteIdentifier))
		{
			Debug.LogErrorFormat ("No sprite was found for {0}.", spriteIdentifier);
			return null;
		}
		CardSpriteSet sprites = _cardSprites [spriteIdentifier];
		return sprites.FullSprite; 
	}


	public void LoadSprites (string[] names)
	{
		foreach (string name in names)
		{
			if (_cardSprites.ContainsKey (name))
			{ continue; } // Dictionary already loaded the sprites for this card

			// Card's name is not the name of the sprite sheet it has, so create CardProperties
			// and use them to locate the sprite sheet.
			CardProperties p = new CardProperties (name); 

            // Load head and full sprites from sprite sheet
			string resourceString = "CardTextures/" + p.SpriteIdentifier;
			// LoadAll returns an empty array when nothing is at the path, which the CardSpriteSet
			// count check then reports.
			Sprite[] sprites = Resources.LoadAll<Sprite> (resourceString); 

			// Store sprite set
			_cardSprites [p.SpriteIdentifier] = new CardSpriteSet (sprites);  
		}
	}


	public void UnloadAllSprites ()
	{
		// Entries stay in the dictionary after their assets are unloaded.
		foreach (string cardName in _cardSprites.Keys)
		{
			CardSpriteSet sprites = _cardSprites [cardName]; 
			Resources.UnloadAsset (sprites.HeadSprite); 
			Resources.UnloadAsset (sprites.FullSprite); 
		}
	}
}

}
