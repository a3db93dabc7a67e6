/*
 * Lists the kinds of notification that are distinguished, from simple ones to document credential
 * requests.
 */
namespace Favorite.Platform.Dtos
{
    public enum NotificationType
    {
        Simple,
        Search,
        Messaging,
        Documents,
        NewMessage,
        NewShiftAdded,
        NewDocumentCredentialRequest,
    }
}
