using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface EJH
    {
        MMK BB(ZMH item, BKK callback, object userState);
        MMK AB(BKK callback, object userState);
    }
}
