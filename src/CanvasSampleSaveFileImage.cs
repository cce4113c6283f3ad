/*
 * Builds a small PNG in memory at startup and lets a button save those bytes to a path the user
 * picks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
	public Text output;
	private byte[] _textureBytes;

	/// <summary>
	/// Fills a 100×100 RGB24 texture with red, pushes the pixels with Apply before encoding, then
	/// destroys the texture and keeps only the PNG bytes.
	/// </summary>
	private void Awake()
	{
		const int width = 100;
		const int height = 100;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		for (int x = 0; x < width; ++x)
			for (int y = 0; y < height; ++y)
				tex.SetPixel(x, y, Color.red);
		
		tex.Apply();
		_textureBytes = tex.EncodeToPNG();
		Destroy(tex);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		
	}

	private void Start()
	{
		var button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
	}

	public void OnClick()
	{
		var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
		// A null or empty path means the dialog was cancelled, so nothing is written.
		if (!string.IsNullOrEmpty(path))
		{
			System.IO.File.WriteAllBytes(path, _textureBytes);
		}
	}
}
