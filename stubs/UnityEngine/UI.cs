// Stand-in of the Unity engine (uGUI: UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events), not Unity.
// Nothing is drawn: the components keep their state; a test delivers pointer events by calling the handlers.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Runtime listeners only (no persistent inspector listeners exist here).</summary>
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position;
		public List<GameObject> hovered = new List<GameObject>();
		public GameObject pointerPress;
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	public class Button : UIBehaviour, IPointerClickHandler
	{
		public UnityEvent onClick = new UnityEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any call counts as a click here, while Unity's Button also ignores every pointer
			// button but the left one and does nothing when it is not interactable.
			if (IsActive()) onClick.Invoke();
		}
	}

	public class InputField : UIBehaviour
	{
		public string text = "";
	}

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		public int currentVertCount { get { return verts.Count; } }
		public void AddVert(UIVertex v) { verts.Add(v); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
		/// <summary>
		/// Gives the vertices in the order they were added, while Unity's VertexHelper expands them
		/// through its triangle indices, so shared corners repeat there.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(verts);
		}
	}
}
