/*
 * Contract exposing a close-request event and an Exit method to its presenter.
 */
using System;

namespace BelbeZo.Views
{
    internal interface IMainView
    {
        event EventHandler CloseFormClicked;
        void Exit();
    }
}
