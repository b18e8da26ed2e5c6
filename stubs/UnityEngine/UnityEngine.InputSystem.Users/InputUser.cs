// Stand-in for UnityEngine.InputSystem.Users.InputUser: players with paired devices, associated actions and an active control scheme.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem.Users
{
    /// <summary>
    /// Of these, the stub raises only Added, DevicePaired, DeviceLost, ControlSchemeChanged and
    /// ControlsChanged. Unity also raises the others, for example DeviceRegained when a lost device
    /// comes back.
    /// </summary>
    public enum InputUserChange
    {
        Added,
        Removed,
        DevicePaired,
        DeviceUnpaired,
        DeviceLost,
        DeviceRegained,
        AccountChanged,
        AccountNameChanged,
        AccountSelectionInProgress,
        AccountSelectionCanceled,
        AccountSelectionComplete,
        ControlSchemeChanged,
        ControlsChanged
    }

    public readonly struct InputUser : IEquatable<InputUser>
    {
        private sealed class Data
        {
            public uint Id;
            public readonly List<InputDevice> Devices = new List<InputDevice>();
            public IInputActionCollection Actions;
            public InputControlScheme? Scheme;
        }

        private static readonly List<Data> s_Users = new List<Data>();
        private static uint s_LastId;
        private static int s_Listeners;
        private readonly uint m_Id;

        private InputUser(uint id)
        {
            m_Id = id;
        }

        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        // Raised, while listenForUnpairedDeviceActivity is above zero, when a button is pressed on a device no user has.
        public static event Action<InputControl, InputEventPtr> onUnpairedDeviceUsed;

        public static int listenForUnpairedDeviceActivity
        {
            get => s_Listeners;
            set => s_Listeners = value >= 0 ? value : throw new ArgumentOutOfRangeException(nameof(value), "Cannot be negative");
        }

        private Data data => Find(m_Id);
        public bool valid => m_Id != 0 && data != null;
        public uint id => m_Id;
        public InputControlScheme? controlScheme => data?.Scheme;

        public static InputUser CreateUserWithoutPairedDevices()
        {
            var d = new Data { Id = ++s_LastId };
            s_Users.Add(d);
            var user = new InputUser(d.Id);
            Notify(user, InputUserChange.Added, null);
            return user;
        }

        // Pairs the device with the user (a new user when none is given) and returns the user.
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (user.m_Id != 0 && !user.valid)
            {
                throw new ArgumentException($"{user} is not a valid user", nameof(user));
            }
            if (!user.valid)
            {
                user = CreateUserWithoutPairedDevices();
            }
            Data d = user.data;
            if (!d.Devices.Contains(device))
            {
                d.Devices.Add(device);
                user.ApplyToActions();
                Notify(user, InputUserChange.DevicePaired, device);
                user.NotifyControlsChanged();
            }
            return user;
        }

        public static InputControlList<InputDevice> GetUnpairedInputDevices()
        {
            var list = new InputControlList<InputDevice>();
            foreach (InputDevice device in InputSystem.s_Devices.Where(d => !IsPaired(d)))
            {
                list.Add(device);
            }
            return list;
        }

        // The user's actions then see only the user's devices, through the active scheme's binding group.
        public void AssociateActionsWithUser(IInputActionCollection actions)
        {
            Data d = Require();
            if (d.Actions != null && d.Actions != actions)
            {
                d.Actions.devices = null;
                d.Actions.bindingMask = null;
            }
            d.Actions = actions;
            ApplyToActions();
            NotifyControlsChanged();
        }

        public ControlSchemeChangeSyntax ActivateControlScheme(string schemeName)
        {
            Data d = Require();
            InputControlScheme? scheme = (d.Actions as InputActionAsset)?.FindControlScheme(schemeName)
                ?? (d.Actions as InputActionMap)?.asset?.FindControlScheme(schemeName);
            if (scheme == null)
            {
                throw new ArgumentException($"Cannot find control scheme '{schemeName}' in the actions of {this}", nameof(schemeName));
            }
            if (d.Scheme?.name != scheme.Value.name)
            {
                d.Scheme = scheme;
                ApplyToActions();
                Notify(this, InputUserChange.ControlSchemeChanged, null);
                NotifyControlsChanged();
            }
            return new ControlSchemeChangeSyntax(this);
        }

        public struct ControlSchemeChangeSyntax
        {
            private readonly InputUser m_User;

            internal ControlSchemeChangeSyntax(InputUser user)
            {
                m_User = user;
            }

            // Pairs every device that no user has and that the active scheme lists.
            public ControlSchemeChangeSyntax AndPairRemainingDevices()
            {
                InputControlScheme? scheme = m_User.controlScheme;
                if (scheme != null)
                {
                    foreach (InputDevice device in InputSystem.s_Devices.Where(d => !IsPaired(d) && scheme.Value.Supports(d)).ToList())
                    {
                        PerformPairingWithDevice(device, m_User);
                    }
                }
                return this;
            }
        }

        private static Data Find(uint userId) => s_Users.Find(u => u.Id == userId);

        private Data Require() => data ?? throw new InvalidOperationException($"{this} is not a valid user");

        private void ApplyToActions()
        {
            Data d = data;
            if (d?.Actions == null)
            {
                return;
            }
            d.Actions.devices = d.Devices.ToArray();
            if (d.Scheme != null)
            {
                d.Actions.bindingMask = InputBinding.MaskByGroup(d.Scheme.Value.bindingGroup);
            }
        }

        private void NotifyControlsChanged()
        {
            if (data?.Actions != null)
            {
                Notify(this, InputUserChange.ControlsChanged, null);
            }
        }

        private static bool IsPaired(InputDevice device) => s_Users.Any(u => u.Devices.Contains(device));

        private static void Notify(InputUser user, InputUserChange change, InputDevice device)
        {
            if (onChange == null)
            {
                return;
            }
            foreach (Action<InputUser, InputUserChange, InputDevice> handler in onChange.GetInvocationList())
            {
                try
                {
                    handler(user, change, device);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void OnDeviceUsed(InputDevice device, InputControl control)
        {
            if (s_Listeners > 0 && !IsPaired(device) && onUnpairedDeviceUsed != null)
            {
                var eventPtr = new InputEventPtr(device.deviceId, InputSystem.s_EventTime);
                foreach (Action<InputControl, InputEventPtr> handler in onUnpairedDeviceUsed.GetInvocationList())
                {
                    try
                    {
                        handler(control, eventPtr);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        internal static void OnDeviceRemoved(InputDevice device)
        {
            // The removed device is dropped from the user for good. Unity keeps it among the
            // user's lost devices and, when it is added again, pairs it back and raises
            // DeviceRegained.
            foreach (Data d in s_Users.Where(u => u.Devices.Remove(device)).ToList())
            {
                var user = new InputUser(d.Id);
                user.ApplyToActions();
                Notify(user, InputUserChange.DeviceLost, device);
                user.NotifyControlsChanged();
            }
        }

        // Overrides changed in these actions: their users' controls changed.
        internal static void OnBindingsChanged(InputActionMap map)
        {
            foreach (Data d in s_Users.Where(u => u.Actions != null && (ReferenceEquals(u.Actions, map) || ReferenceEquals(u.Actions, map?.asset))).ToList())
            {
                new InputUser(d.Id).NotifyControlsChanged();
            }
        }

        public static bool operator ==(InputUser left, InputUser right) => left.m_Id == right.m_Id;

        public static bool operator !=(InputUser left, InputUser right) => left.m_Id != right.m_Id;

        public bool Equals(InputUser other) => m_Id == other.m_Id;

        public override bool Equals(object obj) => obj is InputUser other && Equals(other);

        public override int GetHashCode() => (int)m_Id;

        public override string ToString() => m_Id == 0 ? "<Invalid>" : $"User #{m_Id}";
    }
}
