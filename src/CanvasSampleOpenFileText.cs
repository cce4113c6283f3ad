/*
 * Follows the same button flow as the image sample, but loads the chosen text file and writes its
 * whole contents into the Text output.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
	public Text output;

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
		// Only one file can be selected, so only paths[0] is used; the path becomes a file URI
		// because WWW loads by URL.
		var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);
		if (paths.Length > 0)
		{
			StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
		}
	}

	private IEnumerator OutputRoutine(string url)
	{
		using (var loader = new WWW(url))
		{
			yield return loader;
			output.text = loader.text;
		}
	}
}
