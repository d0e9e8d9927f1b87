/*
 * Carries the request code, result code and returned intent of an activity result so they can be
 * passed as event arguments.
 */
using System;
using Android.App;
using Android.Content;

namespace Mobile.Core.Common.Droid
{
    public class OnActivityResultEventArgs : EventArgs
    {
        public int RequestCode;
        public Result ResultCode;
        public Intent Data;

        public OnActivityResultEventArgs(int RequestCode, Result ResultCode, Intent Data)
        {
            this.RequestCode = RequestCode;
            this.ResultCode = ResultCode;
            this.Data = Data;
        }
    }
}
