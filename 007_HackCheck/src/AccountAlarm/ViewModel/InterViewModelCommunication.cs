using AccountAlarm.Common.Model;

namespace AccountAlarm.ViewModel
{
    internal delegate void MyEventHandler(object sender);

    internal delegate void MyEventHandler2(object sender);

    internal delegate void MyEventHandler3(object sender);

    internal delegate void MyEventHandler4(object sender);

    /// <summary>
    /// The events are static, so any view model can subscribe without a reference to the raiser;
    /// NewMail and Details live on the instance and are read from the sender each handler receives.
    /// </summary>
    internal class InterViewModelCommunication
    {
        public static event MyEventHandler NewEmailAddedEvent;

        public static event MyEventHandler2 DetailsBackClickedEvent;

        public static event MyEventHandler3 DetailsClickedEvent;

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
