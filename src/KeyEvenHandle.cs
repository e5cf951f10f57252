/*
 * Declares the handler signature for key clicks, which carry plain EventArgs.
 */
using System;

namespace TouchKeyBoard
{
    public delegate void KeyClickedEventDele(object sender, EventArgs e);

}
