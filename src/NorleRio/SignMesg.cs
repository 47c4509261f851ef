/*
 * One sign message: display type, three line slots and a right-to-left flag; new messages default
 * to scrolling.
 */
using System;

namespace NorleRio
{
    [Serializable]
    public class SignMesg
    {
        public SignType signType;
        public SignMesg()
        {
            this.signType = SignType.Scrolling;
            Lines = new string[3];
        }
        public string[] Lines;
        public bool RightToLeft;
    }
}
