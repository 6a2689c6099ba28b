/*
 * Lets UI raycasts hit this Image only where its sprite's pixel has nonzero alpha, by mapping the
 * screen point into the sprite's texture region and reading that pixel.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
[RequireComponent( typeof( RectTransform ) )]

public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
	Sprite _sprite;

	void Start()
	{
		_sprite = GetComponent<Image>().sprite;
	}

	public bool IsRaycastLocationValid( Vector2 sp, Camera eventCamera )
	{
		RectTransform rt = (RectTransform)transform;
		Vector2 localPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle( (RectTransform)transform, sp, eventCamera, out localPos );
		// Local coordinates are relative to the pivot, so adding pivot times size gives 0..1 from
		// the bottom-left; for example, width 100, pivot 0.5 and x = -50 give 0.
		Vector2 normPos = new Vector2( (localPos.x + rt.pivot.x * rt.rect.width) / rt.rect.width, (localPos.y + rt.pivot.y * rt.rect.height) / rt.rect.height );
		Rect textureRect = _sprite.textureRect;
		int picX = Mathf.FloorToInt( textureRect.x + textureRect.width * normPos.x );
		int picY = Mathf.FloorToInt( textureRect.y + textureRect.height * normPos.y );
		try
		{
			Color c = _sprite.texture.GetPixel( picX, picY );
			return c.a > 0;
		}
		catch( UnityException e )
		{
			Debug.LogError( e.StackTrace );
			Debug.LogError( "Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'" );
			Destroy( this );
			return false;
		}
	}
}
