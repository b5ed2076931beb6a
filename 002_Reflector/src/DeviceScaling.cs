/*
 * Models three fixed display scaling modes, each with a keyboard shortcut, a localized name and a
 * scale factor, and exposes them through one shared collection that is built lazily. The
 * constructor is private and only GetAllDeviceScalings calls it, so the collection's three entries
 * are the only instances.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

using ZaltefenWPFObjects;

namespace Reflector
{
    public class DeviceScaling : ZaltefenBaseClass
    {
        /// <summary>
        /// GetAllDeviceScalings sets this on the first build, so later reads return the same
        /// collection object instead of building a new one.
        /// </summary>
        static bool AllDeviceScalingInitialized = false;
        private static ObservableCollection<DeviceScaling> _AllDeviceScalings;
        public static ObservableCollection<DeviceScaling> AllDeviceScalings
        {
            get
            {
                if (!AllDeviceScalingInitialized)
                {
                    _AllDeviceScalings = GetAllDeviceScalings();
                }

                return _AllDeviceScalings;
            }
        }

        /// <summary>
        /// Builds the entries in the order StretchToFit, ActualSize, HalfSize. Repeat calls return
        /// the cached list, so anything bound to AllDeviceScalings keeps seeing one object.
        /// </summary>
        private static ObservableCollection<DeviceScaling> GetAllDeviceScalings()
        {
            if(AllDeviceScalingInitialized)
            {
                return _AllDeviceScalings;
            }

            AllDeviceScalingInitialized = true;

            return new ObservableCollection<DeviceScaling>()
            {
                new DeviceScaling(Scalings.StretchToFit)
                ,new DeviceScaling(Scalings.ActualSize)
                ,new DeviceScaling(Scalings.HalfSize)
            };
        }

        /// <summary>
        /// ActualSize maps to Alt+2 and HalfSize to Alt+3. StretchToFit falls through to the
        /// default, Alt+1.
        /// </summary>
        public string KeyboardShortcut
        {
            get
            {
                switch(this.Scaling)
                {
                    case Scalings.ActualSize:
                        return "Alt+2";
                    case Scalings.HalfSize:
                        return "Alt+3";
                    default:
                        return "Alt+1";
                }
            }
        }

        /// <summary>
        /// The text comes from the resource file, so it follows the UI culture. StretchToFit takes
        /// the default branch.
        /// </summary>
        public string Name
        {
            get
            {
                switch (this.Scaling)
                {
                    case Scalings.ActualSize:
                        return Properties.Resources.DefaultSize;
                    case Scalings.HalfSize:
                        return Properties.Resources.BestForRetina;
                    default:
                        return Properties.Resources.FillScreen;
                }
            }
        }

        /// <summary>
        /// Assigned only in the constructor and has no setter, so each instance keeps its mode for
        /// its whole life.
        /// </summary>
        private Scalings _Scaling;
        public Scalings Scaling
        {
            get
            {
                return _Scaling;
            }
        }

        /// <summary>
        /// The factor is the reciprocal of the enum's integer value: ActualSize (1) gives 1.0 and
        /// HalfSize (2) gives 0.5. StretchToFit (0) is handled first and returns -1 as a marker,
        /// which avoids computing 1.0 / 0.
        /// </summary>
        public double ScalingModifier
        {
            get
            {
                if(this.Scaling == Scalings.StretchToFit)
                {
                    return -1;
                }

                return (1.0 / (double)this.Scaling);
            }
        }

        private DeviceScaling(Scalings scaling)
        {
            _Scaling = scaling;
        }

        /// <summary>
        /// ScalingModifier uses these integer values as divisors, so renumbering them changes the
        /// computed factors.
        /// </summary>
        public enum Scalings : int
        {
            StretchToFit = 0,
            ActualSize = 1,
            HalfSize = 2,
        }

        /// <summary>
        /// Substitutes "[null]" when the resource lookup gives null or empty text, so the output
        /// always shows a name.
        /// </summary>
        public override string ToString()
        {
            string name = this.Name;
            if (String.IsNullOrEmpty(name))
            {
                name = "[null]";
            }

            return "Name: " + name;
        }
    }
}
