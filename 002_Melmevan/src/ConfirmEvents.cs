/*
 * Event arguments that carry a settable Cancel flag, false until a handler sets it.
 */
using System;

namespace Melmevan
{
    public class ConfirmEvents : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
