using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// One group row of frmGroupsPopup; the popup fills these fields as it builds the row. Control
    /// mode sets btnGroupNo and btnGroupNoSelectionImage, priority mode sets lblGroupNo.
    /// </summary>
    public class pnlGropRow : Panel
    {
        public Button btnGroupNo;
        /// <summary>
        /// Nested inside btnGroupNo, so its Parent.Parent is this row.
        /// </summary>
        public Button btnGroupNoSelectionImage;
        public Label lblGroupNo;
        public Label lblMotorTitleBottomBorder;
        public CustomDropdown motor1Combobox;
        public CustomDropdown motor2Combobox;
        public CustomDropdown motor3Combobox;
        public CustomDropdown motor4Combobox;
    }
}
