using System.Collections;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A scroll list whose pooled rows (IPooledScrollPanelItem) are handed one data entry each.
	/// </summary>
	public class PooledScrollPanel : GUIList
	{
		public void Set(IList _data)
		{
			for (int i = _data.Count; i < count; i++)
				((IPooledScrollPanelItem)this[i]).OnHide();
			Clear(_data.Count);
			for (int i = 0; i < _data.Count; i++)
			{
				IPooledScrollPanelItem item = (IPooledScrollPanelItem)getElement(i);
				item.Data = _data[i];
				item.OnShow();
			}
		}
	}
}
