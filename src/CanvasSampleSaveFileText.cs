/*
 * Lets a button save the fixed _data string to a .txt path chosen in a save dialog, with sample as
 * the suggested name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
	public Text output;

	private string _data = "Example text created by StandaloneFileBrowser";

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
		var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
		// Null or empty means cancelled; otherwise WriteAllText replaces any existing file.
		if (!string.IsNullOrEmpty(path))
		{
			System.IO.File.WriteAllText(path, _data);
		}
	}
}
