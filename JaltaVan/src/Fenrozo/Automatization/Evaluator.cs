/*
 * Runs the given delegate at once and returns its result; any exception it throws reaches the
 * caller.
 */
using System;
using System.Windows.Forms;
using log4net;
using Fenrozo.API;

namespace Fenrozo.Automatization
{
    public static class Evaluator
    {
        public static T ExecuteFunc<T>(Func<T> func)
        {
            return func();
        }
    }
}
