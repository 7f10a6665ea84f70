using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message floating over the screen for a while: a text, or the level needed.
/// </summary>
public class SoaringText : MonoBehaviour
{
	public static SoaringText instance;

	[SerializeField]
	private Text text;

	void Awake()
	{
		instance = this;
	}

	public void Init(int _level, float _time)
	{
		Show(Language.Get("need_level", _level), _time);
	}

	public void Init(string _text)
	{
		Show(_text, 2f);
	}

	private void Show(string _text, float _time)
	{
		text.text = _text;
		text.gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(HideAfter(_time));
	}

	private IEnumerator HideAfter(float _time)
	{
		yield return new WaitForSeconds(_time);
		text.gameObject.SetActive(false);
	}
}
