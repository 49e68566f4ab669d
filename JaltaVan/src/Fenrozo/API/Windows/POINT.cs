/*
 * Mirrors the Win32 POINT structure; sequential layout keeps x and then y as two adjacent 32-bit
 * ints when marshaled.
 */
using System.Runtime.InteropServices;
using System;

namespace Fenrozo.API.Windows
{
    #region Structures

    #region Structures.POINT

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        public override string ToString()
        {
            return String.Format("x:{0} y:{1}", this.x, this.y);
        }
    }

    #endregion

    #endregion
}
