/*
 * Picks the incoming or outgoing template for each chat message a list shows, using the message's
 * IsIncoming flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SupervisorApp.Models;

namespace SupervisorApp.DataTemplateSelectors
{
    [Preserve(AllMembers = true)]
    public class ChatTemplateSelector : DataTemplateSelector
    {
        public DataTemplate IncomingTemplate { get; set; }
        public DataTemplate OutgoingTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not a Message get null, so no template is chosen for them.
            return item is Message chatMessage ? chatMessage.IsIncoming ? IncomingTemplate : OutgoingTemplate : null;
        }
    }
}
