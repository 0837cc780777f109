/*
 * Passes the Child to be edited to the subscribers of this message.
 */
using FenraVel.Models.Setting;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class EditChildMessage
    {
        public Child Child { get; }

        public EditChildMessage(Child child)
        {
            Child = child;
        }
    }
}
