using System;
using System.Collections.Generic;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// Base of the item sources named by DataEditorAttribute.DataSource. InstallEditors creates
    /// them with (DataSourceParameters, type of the edited object) and fills the combo box from
    /// GetDataObjects on its first popup.
    /// </summary>
    public abstract class EditorDataSource
    {
        protected EditorDataSource(object parameters, Type documentType)
        {
            Parameters = parameters;
            DocumentType = documentType;
        }

        public object Parameters { get; private set; }
        public Type DocumentType { get; private set; }

        public abstract List<object> GetDataObjects();
    }
}
