/*
 * On Start, replaces the SpriteRenderer's sprite with one built from source, optionally capping
 * each pixel's alpha by the matching mask pixel.
 */
using UnityEngine;

public class TextureMask : MonoBehaviour {
public Texture2D source;
public Texture2D mask;

void Start () {
	ApplyMask();
}

void ApplyMask()
{
	SpriteRenderer sp = GetComponent<SpriteRenderer>();
		if (mask == null)
			sp.sprite = Sprite.Create(source, new Rect(sp.sprite.rect.position, sp.sprite.rect.size), new Vector2(0.5f, 0.5f));
		else
		{
			Texture2D texture = new Texture2D(source.width, source.height);
			for(int x = 0; x<texture.width; x++)
				for(int y = 0; y<texture.height; y++)
				{
					Color c = source.GetPixel(x,y);
					// Pixels beyond the mask's size keep the source alpha; inside it, alpha
					// becomes the smaller of the two, so 1 against 0.3 gives 0.3.
					if (x < mask.width && y < mask.height)
					{
						float alpha = mask.GetPixel(x, y).a;
						if (c.a > alpha)
							c = new Color(c.r, c.g, c.b, mask.GetPixel(x, y).a);
					}
					texture.SetPixel (x, y, c);
				}
			texture.Apply ();
			// The new sprite reuses the current sprite's rect with a centred pivot.
			sp.sprite = Sprite.Create(texture, new Rect(sp.sprite.rect.position, sp.sprite.rect.size), new Vector2(0.5f, 0.5f));
		}
}
}
