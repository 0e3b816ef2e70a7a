using System;
using System.Reflection;
using JCS;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>The ToggleSwitch stand-in used by Home's settings and every gateway row.</summary>
    public class ToggleSwitchTests
    {
        /// <summary>A click flips Checked and raises CheckedChanged once, with the switch as sender.</summary>
        [Fact]
        public void ClickFlipsCheckedAndRaisesCheckedChangedOnce()
        {
            ToggleSwitch toggle = new ToggleSwitch();
            int raised = 0;
            object sender = null;
            toggle.CheckedChanged += new ToggleSwitch.CheckedChangedDelegate((s, e) => { raised++; sender = s; });

            typeof(ToggleSwitch).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toggle, new object[] { EventArgs.Empty });

            Assert.True(toggle.Checked);
            Assert.Equal(1, raised);
            Assert.Same(toggle, sender);
        }
    }
}
