/*
 * Lets a button pick any number of files of any type and shows their texts, joined together, in
 * one Text output once every file has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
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
		var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
		if (paths.Length > 0)
		{
			var urlList = new List<string>(paths.Length);
			for (int i = 0; i < paths.Length; ++i)
				urlList.Add(new System.Uri(paths[i]).AbsoluteUri);
			StartCoroutine(OutputRoutine(urlList.ToArray()));
		}
	}

	/// <summary>
	/// Loads the URLs one after another, each waiting for the previous load, and appends the texts
	/// with no separator, so two files holding x and y give xy.
	/// </summary>
	private IEnumerator OutputRoutine(string[] urlArr)
	{
		string outputText = "";
		for (int i = 0; i < urlArr.Length; ++i)
		{
			using (var loader = new WWW(urlArr[i]))
			{
				yield return loader;
				outputText += loader.text;
			}
		}
		output.text = outputText;
	}
}
