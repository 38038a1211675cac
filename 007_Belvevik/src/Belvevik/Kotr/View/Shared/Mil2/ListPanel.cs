/*
 * Keeps a scrollable, draggable column of rows in order. Callers either ask for a reposition at
 * once or set Refresh, which LateUpdate turns into a single reposition and drag-panel reset.
 */
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class ListPanel : MonoBehaviour
	{
		[SerializeField]
		UIDraggablePanel _dragPanel;
		[SerializeField]
		UIGrid _column;

		public bool Refresh { get; set; }

		void Awake()
		{
			Refresh = false;
		}

		void LateUpdate()
		{
			// Many Refresh requests in one frame fold into one reposition here.
			if (Refresh)
			{
				Refresh = false;
				RefreshColumn();
			}
		}

		public void RefreshColumn()
		{
			_column.Reposition(false);
			_dragPanel.ResetPosition();
		}

		public Transform GetColumnTransform()
		{
			return _column.transform;
		}

		public void SetupNewRow(GameObject obj, Vector2 rowSize, UIEventListener.VoidDelegate clickCallback)
		{
			UIDragPanelContents drag = obj.AddComponent<UIDragPanelContents>();
			drag.draggablePanel = _dragPanel;

			BoxCollider boxCol = obj.AddComponent<BoxCollider>();
			// The collider spans right and down from the row's pivot: a 200x50 row gets centre
			// (100,-25) and size (200,50,0).
			boxCol.center = new Vector3(rowSize.x * 0.5f, -rowSize.y * 0.5f, 0f);
			boxCol.size = new Vector3(rowSize.x, rowSize.y, 0f);

			// Removing before adding keeps the callback subscribed once if a row is set up twice.
			UIEventListener.Get(obj).onClick -= clickCallback;
			UIEventListener.Get(obj).onClick += clickCallback;

			RefreshColumn();
		}
	}
}
