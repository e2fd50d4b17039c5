// Stand-in for the Unity engine's UI layout (UnityEngine.UI LayoutGroup, GridLayoutGroup):
// a grid places its active children in cells (upper-left start) each LateUpdate, setting their RectTransforms.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> ActiveChildren()
        {
            var list = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy) list.Add(child);
            }
            return list;
        }

        public abstract void SetLayoutHorizontal();

        protected virtual void LateUpdate() { SetLayoutHorizontal(); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Unity's Constraint also has FixedColumnCount, which sits between these two values, so
        /// FixedRowCount is 2 in Unity but 1 here.
        /// </summary>
        public enum Constraint { Flexible, FixedRowCount }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        /// <summary>
        /// Unlike Unity, this stub ignores padding, start corner, start axis and child alignment.
        /// It always fills rows from the upper left and runs on every LateUpdate rather than during
        /// a canvas rebuild.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            var children = ActiveChildren();
            int n = children.Count;
            if (n == 0) return;
            int cols;
            if (m_Constraint == Constraint.FixedRowCount) { int rows = m_ConstraintCount; cols = (n + rows - 1) / rows; }
            else
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                cols = Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            }
            for (int i = 0; i < n; i++)
            {
                int col = i % cols, row = i / cols;
                var child = children[i];
                Vector2 pivot = child.pivot;
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = m_CellSize;
                child.anchoredPosition = new Vector2(
                    col * (m_CellSize.x + m_Spacing.x) + pivot.x * m_CellSize.x,
                    -(row * (m_CellSize.y + m_Spacing.y) + (1f - pivot.y) * m_CellSize.y));
            }
        }
    }
}
