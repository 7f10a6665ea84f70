/*
 * Shows a loaded banner file's texture and description on a button and hands the file to the
 * banner router on click, so init must run before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Networking;

public class BannerButton : Button
{
    LoadedFile myFile;
	public Text text;
	public RawImage img;

    public void init(LoadedFile pFile)
    {
        myFile = pFile;

		if (img == null)
		{
			img = GetComponent<RawImage>();
			if (img == null)
				img = GetComponentsInChildren<RawImage>(true)[0];			
		}

		if (text == null)
		{
			text = GetComponent<Text>();
			if (text == null)
				text = GetComponentsInChildren<Text>(true)[0];			
		}

		img.texture = myFile.asTexture;
        text.text = myFile.GetValue(FileParam.DESCR);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        BannerRouter.click(myFile);
    }
}
