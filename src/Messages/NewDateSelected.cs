/*
 * Carries one selected DateTime, set in the constructor and still publicly settable afterwards.
 */
using System;

namespace BrideLor.Mobile.Messages
{
    public class NewDateSelected
    {
        public DateTime DateTime { get; set; }

        public NewDateSelected(DateTime dateTime)
        {
            this.DateTime = dateTime;
        }
    }
}
