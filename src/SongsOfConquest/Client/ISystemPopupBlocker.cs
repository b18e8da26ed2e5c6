/*
 * Blocker whose Show returns at once but whose Hide returns an Async.
 */
using Fennelia.Utilities;
using System;

namespace SongsOfConquest.Client
{
    public interface ISystemPopupBlocker
    {
        Action OnBlockerClicked { get; set; }

        void Show();

        Async Hide();
    }
}
