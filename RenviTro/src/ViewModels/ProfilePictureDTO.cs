/*
 * Delegate reporting whether the profile picture changed, with its Uri.
 */
using System;

namespace RenviTro.ViewModels
{
    public delegate void ProfilePictureHandler(bool isChanged, Uri url);
}
