/*
 * Passes messages between view models through static events: a sender sets NewMail or Details on
 * its own instance, then calls the matching method, which writes a console trace and raises the
 * event with that instance as sender so handlers can read the payload from it.
 */
using AccountAlarm.Common.Model;

namespace AccountAlarm.ViewModel
{
    internal delegate void NewEmailAddedEventHandler(object sender);

    internal delegate void DetailsBackClickedEventHandler(object sender);

    internal delegate void DetailsClickedEventHandler(object sender);

    internal delegate void MyEventHandler4(object sender);

    internal class InterViewModelCommunication
    {
        /// <summary>
        /// Static, so every handler receives events raised from any instance.
        /// </summary>
        public static event NewEmailAddedEventHandler NewEmailAddedEvent;

        public static event DetailsBackClickedEventHandler DetailsBackClickedEvent;

        public static event DetailsClickedEventHandler DetailsClickedEvent;

        public void NewEmailAdded()
        {
            System.Console.WriteLine("NewEmailAdded");
            NewEmailAddedEvent.Invoke(this);
        }

        public void DetailsClicked()
        {
            System.Console.WriteLine("DetailsClicked");
            DetailsClickedEvent.Invoke(this);
        }

        public void DetailsBackClicked()
        {
            System.Console.WriteLine("DetailsBackClicked");
            DetailsBackClickedEvent.Invoke(this);
        }

        public string NewMail { get; set; }

        public MailCheckModel Details { get; set; }
    }
}
