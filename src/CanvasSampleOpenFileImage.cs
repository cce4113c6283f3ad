/*
 * Lets a button pick one PNG file and show it in the RawImage output, loading it in a coroutine so
 * the click handler returns at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
	public RawImage output;

	public void OnPointerDown(PointerEventData eventData)
	{
		
	}

	private void Start()
	{
		var button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);
		if (paths.Length > 0)
		{
			// WWW loads by URL, so the local path becomes a file URI; an empty array means the
			// panel was cancelled and nothing loads.
			StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
		}
	}

	private IEnumerator OutputRoutine(string url)
	{
		using (var loader = new WWW(url))
		{
			yield return loader;
			output.texture = loader.texture;
		}
	}
}
