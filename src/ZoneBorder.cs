/*
 * Mirrors this component's enabled state onto the trans object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneBorder : MonoBehaviour {
	[SerializeField]
	[HideInInspector]
	private Transform trans;

	void OnEnable() {
		trans.gameObject.SetActive(true);
	}
	void OnDisable() {
		trans.gameObject.SetActive(false);
	}
}
