using System;

namespace A
{
    public delegate void KWH(object sender, EventArgs e);
}
