/*
 * Holds the bulk-layoff screen's scroll list of rows and its buttons. OnViewAdd builds the rows by
 * reusing the serialized m_rowBase as the first one and cloning it under the scroll content. The
 * rows property then exposes them in that order.
 */
namespace Brirezo.Views 
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Core;
    using Brirezo.Views.AllUnit;
    using Brirezo.Components.UI;

    public class AllUnitBulkLayoffView: View
    {
        #region unity serialize
        [SerializeField]
        private UnityEngine.UI.ScrollRect m_scrollRect;

        [SerializeField]
        private AllUnitBulkLayoffRow m_rowBase;

        [SerializeField]
        private int m_rowNum = 16;

        #endregion

        #region private members
        /// <summary>
        /// Null until OnViewAdd has run.
        /// </summary>
        private AllUnitBulkLayoffRow[] m_rows;
        #endregion

        public RectTransform scrollContent;
        public Button AutoSelectButton;
        public Button allRemoveButton;
        public Button confirmButton;
        public GameObject DisablePanel_SlotMax;
        public ScrollRectArrow m_Arrow;

        #region public methods
        public int getRowNum() { return m_rowNum; }
        #endregion

        #region MonoBehaviour

        private void OnViewAdd()
        {
            var rows = new List<AllUnitBulkLayoffRow>();
            rows.Add(m_rowBase);
            // With the default of 16, the base row plus 15 clones gives 16 rows. If m_rowNum is 1
            // or less, the loop does not run and only the base row exists.
            for (var i = 0; i < m_rowNum - 1; i++)
            {
                var row = Instantiate(m_rowBase);
                row.transform.SetParent(m_scrollRect.content.transform);
                rows.Add(row);
            }
            m_rows = rows.ToArray();
        }

        #endregion
        #region Properties

        public AllUnitBulkLayoffRow[] rows
        {
            get { return m_rows; }
        }
        #endregion
    }
}
