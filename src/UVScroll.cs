/*
 * Scrolls the main texture of one of the renderer's materials at SpeedX and SpeedY per second,
 * keeping each offset wrapped into 0 to 1.
 */
using UnityEngine;

public class UVScroll: MonoBehaviour {

	public int MaterialNumber;
	public float SpeedX = 1;
	public float SpeedY = 1;
	Material mat;
	float offsetX;
	float offsetY;

	void Awake()
	{
		// renderer.materials returns per-renderer copies, so the scroll affects only this object.
		mat = GetComponent<Renderer>().materials[MaterialNumber];
	}

	void Update () {

		offsetX += Time.deltaTime * SpeedX;
		offsetY += Time.deltaTime * SpeedY;
		if (offsetX > 1)
		{
			// One wrap per frame is enough as long as a frame's movement stays under one unit.
			offsetX--;
		}
		else if (offsetX < 0)
		{
			offsetX++;
		}

		if (offsetY > 1)
		{
			offsetY--;
		}
		else if (offsetY < 0)
		{
			offsetY++;
		}

		Vector2 vec = new Vector2 (offsetX, offsetY);	
		mat.SetTextureOffset( "_MainTex", vec );
	}
}
