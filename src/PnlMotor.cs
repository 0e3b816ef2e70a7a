/*
 * A data-holder panel with no logic of its own: public fields link one CoapMotor, its gateway
 * panel and indices to the buttons, priority dropdown, ID text box and border label kept for it.
 */
using BelbeZo.Devices;
using System.Windows.Forms;

namespace BelbeZo
{
    public class PnlMotor : Panel
    {
        public Panel pnlGateway;
        public int gateWayIndex;
        public int motorIndex;
        public CoapMotor motor;
        public object txtMotorLabel1;
        public Button btnMotorCtrlUp;
        public Button btnMotorCtrlDown;
        public Button btnMotorCtrlClose;
        public Button btnMotorCtrlPercentage;
        public Button btnMotorNameUpdate;
        public CustomDropdown btnMotorPriority;
        public TextBox lblMotor1ID;        
        public Label lblMotor1BottomBorder;
        public Button btnInterPosition;
    }
}
