/*
 * Sets a text to one of two fixed score strings.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class TextAnimation : MonoBehaviour
{
	[SerializeField]
	Text scoreText;

	public void InitText()
	{
		scoreText.text = "20/40";
	}

	public void ChangeText()
	{
		scoreText.text = "24/40";
	}
}
