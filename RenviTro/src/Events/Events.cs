using Prism.Events;

// The app-wide events published through Prism's event aggregator. They are declared in
// RenviTro.Helpers, the namespace every publisher and subscriber imports.
namespace RenviTro.Helpers
{
    /// <summary>A refresh of the user's data was asked for.</summary>
    public class RefreshedEvent : PubSubEvent { }

    /// <summary>The signed-in session was reset (logout); cached instance state must be dropped.</summary>
    public class AppInstanceResetEvent : PubSubEvent { }

    /// <summary>The server refused the stored token (HTTP 401); the user must log in again.</summary>
    public class LoginExpiredEvent : PubSubEvent { }

    /// <summary>A login succeeded; the payload tells whether it was made by the user.</summary>
    public class LoginSuccessedEvent : PubSubEvent<bool> { }

    /// <summary>Number of unread messages.</summary>
    public class UnreadMessageEvent : PubSubEvent<int> { }

    /// <summary>Number of expiring documents over all categories.</summary>
    public class TotalExpiringDocumentCountChangedEvent : PubSubEvent<int> { }

    /// <summary>Change of the expiring-document count within one category.</summary>
    public class ExpiringDocumentCountInCategoryChangedEvent : PubSubEvent<int> { }

    public class AssignmentForceSearchEvent : PubSubEvent { }

    public class AvailabilityChangedEvent : PubSubEvent { }

    public class MatchedToOrderEvent : PubSubEvent { }

    public class SavedSearchChangedEvent : PubSubEvent { }

    public class ScheduleChangedEvent : PubSubEvent { }

    public class ShiftChangedEvent : PubSubEvent { }

    /// <summary>A timecard was submitted; the payload holds navigation parameters such as FocusDate.</summary>
    public class TimecardSubmittedEvent : PubSubEvent<Prism.Navigation.INavigationParameters> { }

    /// <summary>A sort order was picked; the payload is the sort command's parameter.</summary>
    public class SortTypeSelectedEvent : PubSubEvent<string> { }

    /// <summary>A list item should be scrolled into view.</summary>
    public class RadListViewScrollItemIntoViewEvent : PubSubEvent<object> { }
}
