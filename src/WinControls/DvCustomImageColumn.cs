/*
 * Image column whose cells are DvCustomImageCell, the type enforced by the CellTemplate setter.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    public class DvCustomImageColumn : DataGridViewImageColumn
    {
        public DvCustomImageColumn()
            : base()
        {
            this.CellTemplate = new DvCustomImageCell();
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null is allowed, but any other cell type throws InvalidCastException.
                if (value != null && !(value is DvCustomImageCell))
                    throw new InvalidCastException("DataGridViewTypeColumn_WrongCellTemplateType");
                base.CellTemplate = value;
            }
        }

        public override object Clone()
        {
            return base.Clone() as DvCustomImageColumn;
        }
    }
}
