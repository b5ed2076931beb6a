/*
 * Describes the device body drawn around a mirrored screen and keeps a catalog of every known
 * body. A DeviceFrame holds the frame image file, the inset margins that place the screen inside
 * that image, the screen's native resolution, outer margins, a corner radius and flags for resize
 * grips and header corners. GetAllDeviceFrames builds one static catalog on first use. The lookup
 * methods search that catalog by device type, color and cast ratio and return the first exact
 * match or null; they accept client types, categories or a "type: color" string. Margins and radii
 * for images whose file name contains "@2X" are doubled during construction.
 */
using RFServerWrapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Reflector
{
    /// <summary>
    /// Every constructor is private, so frames can only be created inside this class. The shown
    /// code creates them only in the GetAllDeviceFrames catalog, so callers get frames from
    /// AllDeviceFrames or the static lookup methods rather than building new ones. Property setters
    /// report changes through the inherited NotifyPropertyChanged, passing the property's name as a
    /// string.
    /// </summary>
    public class DeviceFrame : ZaltefenWPFObjects.ZaltefenBaseClass
    {
        /// <summary>
        /// The connection types that need their own frame handling: content without a device
        /// frame (a Mac's screen) and a camera casting its picture.
        /// </summary>
        public static class DeviceClientConnectionType
        {
            /// <summary>
            /// Both members are const aliases of RFWinClientDeviceType values. Comparing a client
            /// type with one of them is the same as comparing it with the enum member it names, and
            /// the value is fixed into callers at compile time.
            /// </summary>
            public const RFWinClientDeviceType DeviceClientConnectionTypeFrameLessContent = RFWinClientDeviceType.DeviceTypeMac;
            public const RFWinClientDeviceType DeviceClientConnectionTypeHardCast = RFWinClientDeviceType.DeviceTypeWebcam;
        }

        #region - Config Data -

        #region - Insets -

        private static Thickness IPAD_FRAMEINSETS = new Thickness(115, 120, 113, 122);
        /// <summary>
        /// IPADAIR and IPADPRO9_7 use identical numbers but are separate fields, so either can be
        /// changed without touching the other device's frames.
        /// </summary>
        private static Thickness IPADAIR_FRAMEINSETS = new Thickness(56, 120, 56, 120);
        private static Thickness IPADMINI_FRAMEINSETS = new Thickness(56, 139, 56, 139);
        private static Thickness IPADPRO_FRAMEINSETS = new Thickness(76, 117, 76, 130);
        private static Thickness IPADPRO9_7_FRAMEINSETS = new Thickness(56, 120, 56, 120);
        private static Thickness IPADPRO10_5_FRAMEINSETS = new Thickness(45, 110, 45, 110);

        /// <summary>
        /// The iPhone inset sets are shared across colors: every catalog entry of one model passes
        /// the same field, so editing one field moves the screen area for all colors of that model
        /// at once.
        /// </summary>
        private static Thickness IPHONE4_FRAMEINSETS = new Thickness(59, 271, 52, 248);
        private static Thickness IPHONE5_FRAMEINSETS = new Thickness(59, 211, 52, 220);
        /// <summary>
        /// Differs from IPHONE5_FRAMEINSETS by one pixel at the top. The catalog uses it only for
        /// DeviceTypes.iPhone5c entries; iPhone5, iPhone5s, iPhoneSe and iPod entries pass
        /// IPHONE5_FRAMEINSETS instead.
        /// </summary>
        private static Thickness IPHONE5C_FRAMEINSETS = new Thickness(59, 210, 52, 220);
        private static Thickness IPHONE6_FRAMEINSETS = new Thickness(59, 214, 59, 215);
        private static Thickness IPHONE6PLUS_FRAMEINSETS = new Thickness(84, 309, 87, 315);
        private static Thickness IPHONE7_FRAMEINSETS = new Thickness(59, 214, 59, 215);
        private static Thickness IPHONE7PLUS_FRAMEINSETS = new Thickness(84, 309, 87, 315);
        private static Thickness IPHONE8_FRAMEINSETS = new Thickness(55, 214, 55, 210);
        private static Thickness IPHONE8PLUS_FRAMEINSETS = new Thickness(80, 309, 85, 310);
        /// <summary>
        /// Much smaller top and bottom insets than the older phones. After doubling, the screen
        /// starts 120 pixels below the image top instead of the 428 that IPHONE7_FRAMEINSETS gives.
        /// </summary>
        private static Thickness IPHONEX_FRAMEINSETS = new Thickness(55, 60, 55, 60);

        /// <summary>
        /// Android phone and tablet insets are keyed by aspect ratio, not by color. Each catalog
        /// entry pairs one of these fields with the matching CastDeviceRatio, so the ratio passed
        /// to GetDeviceFrame decides which inset set is used.
        /// </summary>
        private static Thickness GALAXY_PHONE_3_2_FRAMEINSETS = new Thickness(47, 140, 50, 150);
        private static Thickness GALAXY_PHONE_4_3_FRAMEINSETS = new Thickness(47, 122, 50, 147);
        private static Thickness GALAXY_PHONE_5_3_FRAMEINSETS = new Thickness(48, 122, 49, 137);
        private static Thickness GALAXY_PHONE_16_9_FRAMEINSETS = new Thickness(47, 136, 49, 156);
        private static Thickness GALAXY_PHONE_16_10_FRAMEINSETS = new Thickness(48, 142, 49, 162);

        /// <summary>
        /// Tablet insets keep nearly the same top value (114) across ratios and differ mainly at
        /// the sides, where the wider 16:9 and 16:10 layouts need more room.
        /// </summary>
        private static Thickness GALAXY_TABLET_3_2_FRAMEINSETS = new Thickness(116, 114, 112, 115);
        private static Thickness GALAXY_TABLET_4_3_FRAMEINSETS = new Thickness(116, 114, 112, 114);
        private static Thickness GALAXY_TABLET_5_3_FRAMEINSETS = new Thickness(116, 114, 112, 116);
        private static Thickness GALAXY_TABLET_16_9_FRAMEINSETS = new Thickness(133, 114, 127, 117);
        private static Thickness GALAXY_TABLET_16_10_FRAMEINSETS = new Thickness(130, 114, 124, 119);

        /// <summary>
        /// Nexus insets follow the same per-ratio scheme as the Galaxy phone sets. The catalog has
        /// one black entry per ratio and no second color.
        /// </summary>
        private static Thickness NEXUS_PHONE_3_2_FRAMEINSETS = new Thickness(30, 145, 30, 145);
        private static Thickness NEXUS_PHONE_4_3_FRAMEINSETS = new Thickness(31, 117, 31, 134);
        private static Thickness NEXUS_PHONE_5_3_FRAMEINSETS = new Thickness(31, 117, 31, 124);
        private static Thickness NEXUS_PHONE_16_9_FRAMEINSETS = new Thickness(31, 123, 30, 140);
        private static Thickness NEXUS_PHONE_16_10_FRAMEINSETS = new Thickness(31, 146, 30, 166);

        /// <summary>
        /// These single-field groups each serve one device type at one ratio: GalaxyS8 at 18.5:9,
        /// Pixel and Pixel2 at 16:9, Pixel2XL at 18:9 and PixelC at 64:45.
        /// </summary>
        private static Thickness S8_PHONE_18_5_9_FRAMEINSETS = new Thickness(66, 86, 63, 83);

        private static Thickness PIXEL_PHONE_16_9_FRAMEINSETS = new Thickness(45, 140, 45, 150);

        private static Thickness PIXEL2_PHONE_16_9_FRAMEINSETS = new Thickness(80, 191, 77, 187);

        private static Thickness PIXEL2XL_PHONE_18_9_FRAMEINSETS = new Thickness(65, 125, 61, 135);

        private static Thickness PIXELC_TABLET_64_45_FRAMEINSETS = new Thickness(122, 105, 121, 111);
        #endregion

        #region - Dimensions -
        /// <summary>
        /// Native screen sizes in pixels, given portrait with width smaller than height.
        /// AspectRatio divides width by height, so IPAD gives 768 / 1024 = 0.75. Several early
        /// catalog entries pass literal numbers equal to these constants instead of the names, so a
        /// change here does not reach those entries.
        /// </summary>
        private const double IPAD_DISPLAYHEIGHT = 1024;
        private const double IPAD_DISPLAYWIDTH = 768;

        /// <summary>
        /// Produces the same 1536 / 2048 = 0.75 aspect as IPAD. Because GetAlternateDeviceFrames
        /// first filters by category, and iPad and iPadAir are different categories, the equal
        /// ratio does not make them alternates of each other.
        /// </summary>
        private const double IPADAIR_DISPLAYHEIGHT = 2048;
        private const double IPADAIR_DISPLAYWIDTH = 1536;

        private const double IPADMINI_DISPLAYHEIGHT = 1024;
        private const double IPADMINI_DISPLAYWIDTH = 768;

        /// <summary>
        /// 2048 / 2732 ≈ 0.7496, within the 0.05 tolerance of the 0.75 ratio of the other tablets.
        /// The category filter still keeps iPadPro frames apart from them.
        /// </summary>
        private const double IPADPRO_DISPLAYHEIGHT = 2732;
        private const double IPADPRO_DISPLAYWIDTH = 2048;

        private const double IPADPRO9_7_DISPLAYHEIGHT = 2048;
        private const double IPADPRO9_7_DISPLAYWIDTH = 1536;

        private const double IPADPRO10_5_DISPLAYHEIGHT = 2224;
        private const double IPADPRO10_5_DISPLAYWIDTH = 1668;

        private const double IPHONE4_DISPLAYHEIGHT = 960;
        private const double IPHONE4_DISPLAYWIDTH = 640;

        /// <summary>
        /// 640 / 1136 ≈ 0.5634. The iPhone4s catalog entries also pass IPHONE5_DISPLAYWIDTH as
        /// their width, paired with IPHONE4_DISPLAYHEIGHT.
        /// </summary>
        private const double IPHONE5_DISPLAYHEIGHT = 1136;
        private const double IPHONE5_DISPLAYWIDTH = 640;

        /// <summary>
        /// 750 / 1334 ≈ 0.5622. The 7 and 8 constants below repeat these numbers, so those models
        /// share this aspect ratio.
        /// </summary>
        private const double IPHONE6_DISPLAYHEIGHT = 1334;
        private const double IPHONE6_DISPLAYWIDTH = 750;

        /// <summary>
        /// 1080 / 1920 = 0.5625 exactly. The 7Plus and 8Plus pairs and the Pixel and Pixel2 pairs
        /// repeat these numbers.
        /// </summary>
        private const double IPHONE6PLUS_DISPLAYHEIGHT = 1920;
        private const double IPHONE6PLUS_DISPLAYWIDTH = 1080;

        private const double IPHONE7_DISPLAYHEIGHT = 1334;
        private const double IPHONE7_DISPLAYWIDTH = 750;

        private const double IPHONE7PLUS_DISPLAYHEIGHT = 1920;
        private const double IPHONE7PLUS_DISPLAYWIDTH = 1080;

        private const double IPHONE8_DISPLAYHEIGHT = 1334;
        private const double IPHONE8_DISPLAYWIDTH = 750;

        private const double IPHONE8PLUS_DISPLAYHEIGHT = 1920;
        private const double IPHONE8PLUS_DISPLAYWIDTH = 1080;

        /// <summary>
        /// 1125 / 2436 ≈ 0.4618, the narrowest aspect among the iPhone sizes here.
        /// </summary>
        private const double IPHONEX_DISPLAYHEIGHT = 2436;
        private const double IPHONEX_DISPLAYWIDTH = 1125;

        /// <summary>
        /// The Galaxy phone sizes follow their ratio names in portrait: 533 / 801 ≈ 0.665 (3:2),
        /// 533 / 712 ≈ 0.749 (4:3), 533 / 889 ≈ 0.600 (5:3), 534 / 950 ≈ 0.562 (16:9) and 533 / 853
        /// ≈ 0.625 (16:10).
        /// </summary>
        private const double GALAXY_PHONE_3_2_DISPLAYHEIGHT = 801;
        private const double GALAXY_PHONE_3_2_DISPLAYWIDTH = 533;

        private const double GALAXY_PHONE_4_3_DISPLAYHEIGHT = 712;
        private const double GALAXY_PHONE_4_3_DISPLAYWIDTH = 533;

        private const double GALAXY_PHONE_5_3_DISPLAYHEIGHT = 889;
        private const double GALAXY_PHONE_5_3_DISPLAYWIDTH = 533;

        private const double GALAXY_PHONE_16_9_DISPLAYHEIGHT = 950;
        private const double GALAXY_PHONE_16_9_DISPLAYWIDTH = 534;

        private const double GALAXY_PHONE_16_10_DISPLAYHEIGHT = 853;
        private const double GALAXY_PHONE_16_10_DISPLAYWIDTH = 533;

        /// <summary>
        /// Tablet sizes keep a width of 796 and vary the height: 796 / 1193 ≈ 0.667, 796 / 1061 ≈
        /// 0.750, 796 / 1325 ≈ 0.601, 796 / 1417 ≈ 0.562 and 796 / 1275 ≈ 0.624, matching the 3:2,
        /// 4:3, 5:3, 16:9 and 16:10 names.
        /// </summary>
        private const double GALAXY_TABLET_3_2_DISPLAYHEIGHT = 1193;
        private const double GALAXY_TABLET_3_2_DISPLAYWIDTH = 796;

        private const double GALAXY_TABLET_4_3_DISPLAYHEIGHT = 1061;
        private const double GALAXY_TABLET_4_3_DISPLAYWIDTH = 796;

        private const double GALAXY_TABLET_5_3_DISPLAYHEIGHT = 1325;
        private const double GALAXY_TABLET_5_3_DISPLAYWIDTH = 796;

        private const double GALAXY_TABLET_16_9_DISPLAYHEIGHT = 1417;
        private const double GALAXY_TABLET_16_9_DISPLAYWIDTH = 796;

        private const double GALAXY_TABLET_16_10_DISPLAYHEIGHT = 1275;
        private const double GALAXY_TABLET_16_10_DISPLAYWIDTH = 796;

        /// <summary>
        /// Nexus sizes give 539 / 809 ≈ 0.666, 539 / 722 ≈ 0.747, 539 / 899 ≈ 0.600, 540 / 961 ≈
        /// 0.562 and 540 / 865 ≈ 0.624, close to the Galaxy phone values at the same ratios.
        /// </summary>
        private const double NEXUS_PHONE_3_2_DISPLAYHEIGHT = 809;
        private const double NEXUS_PHONE_3_2_DISPLAYWIDTH = 539;

        private const double NEXUS_PHONE_4_3_DISPLAYHEIGHT = 722;
        private const double NEXUS_PHONE_4_3_DISPLAYWIDTH = 539;

        private const double NEXUS_PHONE_5_3_DISPLAYHEIGHT = 899;
        private const double NEXUS_PHONE_5_3_DISPLAYWIDTH = 539;

        private const double NEXUS_PHONE_16_9_DISPLAYHEIGHT = 961;
        private const double NEXUS_PHONE_16_9_DISPLAYWIDTH = 540;

        private const double NEXUS_PHONE_16_10_DISPLAYHEIGHT = 865;
        private const double NEXUS_PHONE_16_10_DISPLAYWIDTH = 540;

        /// <summary>
        /// 720 / 1480 ≈ 0.4865.
        /// </summary>
        private const double S8_PHONE_18_5_9_DISPLAYHEIGHT = 1480;
        private const double S8_PHONE_18_5_9_DISPLAYWIDTH = 720;

        private const double PIXEL_PHONE_16_9_DISPLAYHEIGHT = 1920;
        private const double PIXEL_PHONE_16_9_DISPLAYWIDTH = 1080;

        private const double PIXEL2_PHONE_16_9_DISPLAYHEIGHT = 1920;
        private const double PIXEL2_PHONE_16_9_DISPLAYWIDTH = 1080;

        /// <summary>
        /// 1440 / 2880 = 0.5 exactly.
        /// </summary>
        private const double PIXEL2XL_PHONE_18_9_DISPLAYHEIGHT = 2880;
        private const double PIXEL2XL_PHONE_18_9_DISPLAYWIDTH = 1440;

        /// <summary>
        /// 1800 / 2560 = 0.703125, which is 45 / 64 and matches the 64_45 name in portrait.
        /// </summary>
        private const double PIXELC_TABLET_64_45_DISPLAYHEIGHT = 2560;
        private const double PIXELC_TABLET_64_45_DISPLAYWIDTH = 1800;

        #endregion

        #region - Outsets -

        private static Thickness IPAD_FRAMEOUTSETS = new Thickness(10, 6, 10, 5.5);
        private static Thickness IPADAIR_FRAMEOUTSETS = new Thickness(3, 6, 3, 6.5);
        private static Thickness IPADMINI_FRAMEOUTSETS = new Thickness(6, 6, 8, 6);
        private static Thickness IPADPRO_FRAMEOUTSETS = new Thickness(3, 3, 11, 3);
        private static Thickness IPADPRO9_7_FRAMEOUTSETS = new Thickness(3, 6, 3, 6.5);
        private static Thickness IPADPRO10_5_FRAMEOUTSETS = new Thickness(3, 6, 3, 6.5);

        /// <summary>
        /// Each iPhone model's outsets are used by every color of that model. IPOD_FRAMEOUTSETS is
        /// separate even though iPod entries borrow IPHONE5 insets and dimensions.
        /// </summary>
        private static Thickness IPHONE4_FRAMEOUTSETS = new Thickness(10, 10, 5, 5);
        private static Thickness IPHONE5_FRAMEOUTSETS = new Thickness(12, 10, 7, 3);
        private static Thickness IPHONE5C_FRAMEOUTSETS = new Thickness(11, 9, 6, 2);
        private static Thickness IPHONE6_FRAMEOUTSETS = new Thickness(10, 5, 10, 5);
        private static Thickness IPHONE6PLUS_FRAMEOUTSETS = new Thickness(20, 10, 20, 10);
        private static Thickness IPHONE7_FRAMEOUTSETS = new Thickness(10, 5, 10, 5);
        private static Thickness IPHONE7PLUS_FRAMEOUTSETS = new Thickness(20, 10, 20, 10);
        private static Thickness IPHONE8_FRAMEOUTSETS = new Thickness(10, 5, 10, 5);
        private static Thickness IPHONE8PLUS_FRAMEOUTSETS = new Thickness(20, 10, 20, 10);
        private static Thickness IPHONEX_FRAMEOUTSETS = new Thickness(15, 15, 15, 15);
        private static Thickness IPOD_FRAMEOUTSETS = new Thickness(12, 10, 5, 5);

        /// <summary>
        /// Unlike the insets, one outset set serves every Galaxy phone ratio, and one serves every
        /// Galaxy tablet ratio. Only the inset and size fields change with the ratio.
        /// </summary>
        private static Thickness GALAXY_PHONE_FRAMEOUTSETS = new Thickness(8, 5, 10, 5);
        private static Thickness GALAXY_TABLET_FRAMEOUTSETS = new Thickness(5, 0, 0, 0);

        private static Thickness NEXUS_PHONE_FRAMEOUTSETS = new Thickness(5, 3, 5, 3);

        private static Thickness S8_PHONE_18_5_9_FRAMEOUTSETS = new Thickness(15, 5, 15, 5);

        private static Thickness PIXEL_PHONE_16_9_FRAMEOUTSETS = new Thickness(5, 5, 5, 5);

        private static Thickness PIXEL2_PHONE_16_9_FRAMEOUTSETS = new Thickness(20, 20, 20, 20);

        private static Thickness PIXEL2XL_PHONE_18_9_FRAMEOUTSETS = new Thickness(5, 5, 5, 5);

        private static Thickness PIXELC_TABLET_64_45_FRAMEOUTSETS = new Thickness(15, 10, 15, 10);

        #endregion

        #region - Corners -

        /// <summary>
        /// Per-instance radius, zero until InitializeDeviceFrame assigns the catalog value. The
        /// static fields below are sources only and are copied in, since CornerRadius is a struct.
        /// </summary>
        private CornerRadius _CornerRadius = new CornerRadius(0, 0, 0, 0);

        private static CornerRadius IPAD_CORNERRADIUS = new CornerRadius(50);
        private static CornerRadius IPADAIR_CORNERRADIUS = new CornerRadius(50);
        private static CornerRadius IPADMINI_CORNERRADIUS = new CornerRadius(55);
        private static CornerRadius IPADPRO_CORNERRADIUS = new CornerRadius(50);
        private static CornerRadius IPADPRO9_7_CORNERRADIUS = new CornerRadius(50);
        private static CornerRadius IPADPRO10_5_CORNERRADIUS = new CornerRadius(50);
        private static CornerRadius IPHONE4_CORNERRADIUS = new CornerRadius(100);
        private static CornerRadius IPHONE5_CORNERRADIUS = new CornerRadius(100, 90, 80, 80);
        private static CornerRadius IPHONE5C_CORNERRADIUS = new CornerRadius(80);
        /// <summary>
        /// The top corners are smaller than the bottom ones. After doubling, (100, 100, 125, 125)
        /// becomes (200, 200, 250, 250).
        /// </summary>
        private static CornerRadius IPHONE6_CORNERRADIUS = new CornerRadius(100, 100, 125, 125);
        private static CornerRadius IPHONE6PLUS_CORNERRADIUS = new CornerRadius(150, 150, 170, 170);
        private static CornerRadius IPHONE7_CORNERRADIUS = new CornerRadius(100, 100, 125, 125);
        private static CornerRadius IPHONE7PLUS_CORNERRADIUS = new CornerRadius(150, 150, 170, 170);
        private static CornerRadius IPHONE8_CORNERRADIUS = new CornerRadius(100, 100, 125, 125);
        private static CornerRadius IPHONE8PLUS_CORNERRADIUS = new CornerRadius(150, 150, 170, 170);
        private static CornerRadius IPHONEX_CORNERRADIUS = new CornerRadius(100, 100, 125, 125);
        private static CornerRadius IPOD_CORNERRADIUS = new CornerRadius(100, 100, 90, 90);

        /// <summary>
        /// The Android radii are shared by every ratio variant of a device type, in the same way as
        /// the Android outsets.
        /// </summary>
        private static CornerRadius GALAXY_PHONE_CORNERRADIUS = new CornerRadius(100, 100, 100, 100);
        private static CornerRadius GALAXY_TABLET_CORNERRADIUS = new CornerRadius(65, 65, 65, 65);

        private static CornerRadius NEXUS_PHONE_CORNERRADIUS = new CornerRadius(100, 100, 100, 100);

        private static CornerRadius S8_PHONE_CORNERRADIUS = new CornerRadius(100);

        private static CornerRadius PIXEL_PHONE_CORNERRADIUS = new CornerRadius(50);

        private static CornerRadius PIXELC_TABLET_CORNERRADIUS = new CornerRadius(50);

        private static CornerRadius PIXEL2_PHONE_CORNERRADIUS = new CornerRadius(50);

        private static CornerRadius PIXEL2XL_PHONE_CORNERRADIUS = new CornerRadius(50);

        #endregion

        /// <summary>
        /// The shown code only compares these values for equality or switches on them. Nothing
        /// combines or computes with them, so they act as distinct identities.
        /// RFCastDeviceRatioUnknown is the value carried by every frame that has no cast ratio, and
        /// it is the default in GetDeviceFrame.
        /// </summary>
        public enum CastDeviceRatio
        {
            RFCastDeviceRatioUnknown    = 4096,
            RFCastDeviceRatio4_3        = 8192,
            RFCastDeviceRatio3_2        = 16384,
            RFCastDeviceRatio16_9       = 32768,
            RFCastDeviceRatio16_10      = 65536,
            RFCastDeviceRatio5_3        = 131072,
            RFCastDeviceRatio18_5_9     = 0x0010,
            RFCastDeviceRatio18_9       = 0x0020,
            RFCastDeviceRatio64_45      = 0x0040
        }

        /// <summary>
        /// Groups DeviceTypes for GetAlternateDeviceFrames and Name. GetDeviceCategoryByType is the
        /// mapping: most types get their own category, MacDesktop and PCDesktop share Desktop, and
        /// GalaxyPhone, GalaxyTab, NexusPhone, Pixel and Pixel2 share ChromecastAndroid.
        /// </summary>
        public enum DeviceCategories
        {
            ChromecastAndroid = 0,
            Desktop = 1,
            iPad = 2,
            iPadAir = 3,
            iPadmini = 4,
            iPadPro = 5,
            iPadPro9_7 = 6,
            iPadPro10_5 = 7,
            iPhone4 = 8,
            iPhone5 = 9,
            iPhone5c = 10,
            iPhone5s = 11,
            iPhoneSe = 12,
            iPhone6 = 13,
            iPhone6Plus = 14,
            iPhone6s = 15,
            iPhone6sPlus = 16,
            iPhone7 = 17,
            iPhone7Plus = 18,
            iPhone8 = 19,
            iPhone8Plus = 20,
            iPhoneX = 21,
            GalaxyS8 = 22,
            Pixel2XL = 23,
            PixelC = 24,
            iPod = 25,
            Webcam = 26,
            LocalDisplay = 27,
            Unknown = 28
        }

        /// <summary>
        /// Unknown (0) is what GetDeviceFrameFromString leaves when no color word matches. No
        /// catalog entry uses Unknown, so such a lookup returns null. Pink stands for both "pink"
        /// and "coral" input.
        /// </summary>
        public enum DeviceColors
        {
            Unknown = 0,
            Black = 1,
            Blue = 2,
            Gold = 3,
            Green = 4,
            JetBlack = 5,
            Pink = 6,
            Red = 7,
            RoseGold = 8,
            Silver = 9,
            SpaceGray = 10,
            White = 11,
            Yellow = 12,
            RosePink = 13,
            OrchidGray = 14
        }

        /// <summary>
        /// The spaced numeric values matter: DeviceTypeOrderingIndex returns them, and
        /// GetAlternateDeviceFrames sorts by that index. In the ChromecastAndroid category the
        /// order is therefore Pixel (292), Pixel2 (293), GalaxyPhone (300), GalaxyTab (310),
        /// NexusPhone (320).
        /// </summary>
        public enum DeviceTypes
        {
            Unknown = 0,
            iPhoneX = 7,
            iPhone8 = 8,
            iPhone8Plus = 9,
            iPhone7Plus = 10,
            iPhone7 = 20,
            iPhone6s = 30,
            iPhone6sPlus = 40,
            iPhone6 = 50,
            iPhone6Plus = 60,
            iPhoneSe = 70,
            iPhone5s = 80,
            iPhone5c = 90,
            iPhone5 = 100,
            iPhone4s = 110,
            iPad = 200,
            iPadAir = 210,
            iPadmini = 220,
            iPadPro = 230,
            iPadPro9_7 = 240,
            iPadPro10_5 = 250,
            iPod = 290,
            GalaxyS8 = 291,
            Pixel = 292,
            Pixel2 = 293,
            Pixel2XL = 294,
            PixelC = 295,
            GalaxyPhone = 300,
            GalaxyTab = 310,
            NexusPhone = 320,
            MacDesktop = 500,
            PCDesktop = 510,
            Webcam = 600,
            LocalDisplay = 610
        }

        #endregion

        private bool AlternateDeviceFramesLoaded = false;
        /// <summary>
        /// Holds the list last built by GetAlternateDeviceFrames. That list is null when no catalog
        /// frame matched, not an empty collection.
        /// </summary>
        private ObservableCollection<DeviceFrame> _AlternateDeviceFrames = null;

        /// <summary>
        /// Unknown for every catalog frame built without a ratio argument, which covers all
        /// non-Android entries.
        /// </summary>
        private CastDeviceRatio _CastRatio = CastDeviceRatio.RFCastDeviceRatioUnknown;

        /// <summary>
        /// Static and shared by all instances. GetAllDeviceFrames sets the flag when it builds the
        /// catalog, and the AllDeviceFrames getter stores the result in _AllDeviceFrames.
        /// </summary>
        private static bool AllDeviceFramesInitialized = false;
        private static ObservableCollection<DeviceFrame> _AllDeviceFrames = null;
        private DeviceColors _DeviceColor = DeviceColors.Black;

        /// <summary>
        /// Initial values only. InitializeDeviceFrame overwrites type and color for every
        /// constructed frame.
        /// </summary>
        private DeviceTypes _DeviceType = DeviceTypes.iPadPro;
        /// <summary>
        /// Cache pair for FrameImageSource. LoadFrameImageSource sets the flag before trying to
        /// load, so a null result, when there is no file name, is also cached and not retried.
        /// </summary>
        private bool FrameImageSourceLoaded = false;
        private ImageSource _FrameImageSource;
        private bool _IgnoreTopResizeRegions;
        private string _ImageFileName;
        /// <summary>
        /// Read by AspectRatio. The catalog passes width and height as separate constructor
        /// arguments in that order, not as height then width.
        /// </summary>
        private double _NativeResolutionHeight;
        private double _NativeResolutionWidth;
        private Thickness _InsetMargins = new Thickness(0, 0, 0, 0);
        private Thickness _OutsetMargins = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Stored flags only. This class reads them nowhere and exposes them for views.
        /// </summary>
        private bool _RoundAllHeaderCorners;
        private bool _UseLargerResizeGrips;

        #region - Constructors -
        /// <summary>
        /// Shortest overload: no larger grips, Unknown cast ratio, no rounded header corners and
        /// top resize regions kept. The catalog uses it for the iPad-family, iPhone4s, iPhone5,
        /// iPhone5c, iPhone5s and iPod entries.
        /// </summary>
        private DeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, string imageFileName, Thickness insetMargins, double nativeResolutionWidth, double nativeResolutionHeight, CornerRadius cornerRadius, Thickness outsetMargins)
        {
            InitializeDeviceFrame(deviceType, deviceColor, imageFileName, insetMargins, nativeResolutionWidth, nativeResolutionHeight, cornerRadius, outsetMargins, false, CastDeviceRatio.RFCastDeviceRatioUnknown, false, false);
        }

        /// <summary>
        /// Adds the grips flag. The catalog passes true with it for iPhoneSe and for the iPhone6
        /// through iPhone8Plus entries.
        /// </summary>
        private DeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, string imageFileName, Thickness insetMargins, double nativeResolutionWidth, double nativeResolutionHeight, CornerRadius cornerRadius, Thickness outsetMargins, bool useLargerResizeGrips)
        {
            InitializeDeviceFrame(deviceType, deviceColor, imageFileName, insetMargins, nativeResolutionWidth, nativeResolutionHeight, cornerRadius, outsetMargins, useLargerResizeGrips, CastDeviceRatio.RFCastDeviceRatioUnknown, false, false);
        }

        /// <summary>
        /// Adds a cast ratio. The catalog uses it for the GalaxyPhone, GalaxyTab, NexusPhone,
        /// Pixel, Pixel2, Pixel2XL and PixelC entries, so each of those frames can be found only
        /// with its ratio.
        /// </summary>
        private DeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, string imageFileName, Thickness insetMargins, double nativeResolutionWidth, double nativeResolutionHeight, CornerRadius cornerRadius, Thickness outsetMargins, bool useLargerResizeGrips, CastDeviceRatio dRatio)
        {
            InitializeDeviceFrame(deviceType, deviceColor, imageFileName, insetMargins, nativeResolutionWidth, nativeResolutionHeight, cornerRadius, outsetMargins, useLargerResizeGrips, dRatio, false, false);
        }

        /// <summary>
        /// Full overload. The catalog uses it for the iPhoneX and GalaxyS8 entries, passing true
        /// for both header rounding and ignoring top resize regions.
        /// </summary>
        private DeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, string imageFileName, Thickness insetMargins, double nativeResolutionWidth, double nativeResolutionHeight, CornerRadius cornerRadius, Thickness outsetMargins, bool useLargerResizeGrips, CastDeviceRatio dRatio, bool roundAllHeaderCorners, bool ignoreTopResizeRegions)
        {
            InitializeDeviceFrame(deviceType, deviceColor, imageFileName, insetMargins, nativeResolutionWidth, nativeResolutionHeight, cornerRadius, outsetMargins, useLargerResizeGrips, dRatio, roundAllHeaderCorners, ignoreTopResizeRegions);
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Returns the catalog frames that can stand in for this one: same category and a close
        /// aspect ratio, or, for ChromecastAndroid, the same cast ratio. They are sorted by
        /// DeviceTypeOrderingIndex. Null means nothing matched.
        /// </summary>
        public ObservableCollection<DeviceFrame> AlternateDeviceFrames
        {
            get
            {
                if (!AlternateDeviceFramesLoaded)
                {
                    _AlternateDeviceFrames = GetAlternateDeviceFrames();
                }
                return _AlternateDeviceFrames;
            }
        }

        /// <summary>
        /// The first read builds the catalog. Later reads return the same collection object, so any
        /// change a caller makes to it is seen by every lookup method, since each one queries this
        /// property.
        /// </summary>
        public static ObservableCollection<DeviceFrame> AllDeviceFrames
        {
            get
            {
                if (!AllDeviceFramesInitialized)
                {
                    // The flag alone guards the build. GetAllDeviceFrames sets it to true before
                    // returning the new list, which this line then stores.
                    _AllDeviceFrames = GetAllDeviceFrames();
                }

                return _AllDeviceFrames;
            }
        }

        /// <summary>
        /// Width divided by height of the native resolution. For the 16:9 Pixel entry this is 1080
        /// / 1920 = 0.5625. Every catalog entry is portrait, so every catalog value is below 1.
        /// </summary>
        public double AspectRatio
        {
            get
            {
                // A NaN or zero dimension would give NaN, zero or infinity. Returning 1 keeps the
                // tolerance comparisons in GetAlternateDeviceFrames on finite numbers.
                if (double.IsNaN(_NativeResolutionHeight) || double.IsNaN(_NativeResolutionWidth) || (_NativeResolutionHeight == 0) || (_NativeResolutionWidth == 0))
                {
                    return 1;
                }
                return (_NativeResolutionWidth / _NativeResolutionHeight);
            }
        }

        public CornerRadius CornerRadius
        {
            get
            {
                return _CornerRadius;
            }
            set
            {
                _CornerRadius = value;
                NotifyPropertyChanged("CornerRadius");
            }
        }

        /// <summary>
        /// Computed on every read from DeviceType through GetDeviceCategoryByType, so it always
        /// agrees with the current type and has no field of its own.
        /// </summary>
        public DeviceCategories DeviceCategory
        {
            get
            {
                return GetDeviceCategoryByType(DeviceType);
            }
        }

        /// <summary>
        /// Besides its own name, the setter raises notifications for "FrameImageSource" and
        /// "ImageSource", so bindings on those names re-read them when the color changes.
        /// </summary>
        public DeviceColors DeviceColor
        {
            get
            {
                return _DeviceColor;
            }
            set
            {
                _DeviceColor = value;
                NotifyPropertyChanged("DeviceColor");
                NotifyPropertyChanged("FrameImageSource");
                NotifyPropertyChanged("ImageSource");
            }
        }

        public DeviceTypes DeviceType
        {
            get { return _DeviceType; }
            set
            {
                _DeviceType = value;
                NotifyPropertyChanged("DeviceType");
            }
        }

        public CastDeviceRatio CastRatio
        {
            get
            {
                return _CastRatio;
            }
            set
            {
                _CastRatio = value;
                NotifyPropertyChanged("CastRatio");
            }
        }

        /// <summary>
        /// Exposes the underlying enum number, for example 7 for iPhoneX and 610 for LocalDisplay.
        /// GetAlternateDeviceFrames sorts on it.
        /// </summary>
        public int DeviceTypeOrderingIndex
        {
            get { return (int)_DeviceType; }
        }

        /// <summary>
        /// The first read loads through LoadFrameImageSource. Later reads return the cached value,
        /// including a cached null, without checking whether ImageFileName has changed since.
        /// </summary>
        public ImageSource FrameImageSource
        {
            get
            {
                if (!FrameImageSourceLoaded)
                {
                    _FrameImageSource = LoadFrameImageSource();
                }
                return _FrameImageSource;
            }
        }

        /// <summary>
        /// Builds a new BitmapFrame from the small-icon resources on every read, chosen first by
        /// DeviceType and then by DeviceColor. Each inner switch has a default branch, so every
        /// type and color combination returns some icon. Several models share icons; the iPhone6
        /// through iPhone8Plus families all draw from the "iPhone 6_6 Plus" folder.
        /// </summary>
        public ImageSource IconSource
        {
            get
            {
                // The URI is rebuilt from the executing assembly's name on every read, so the
                // resources must live in the same assembly as this class.
                switch (DeviceType)
                {
                    case DeviceTypes.iPhone4s:
                        {
                            // Only White selects the silver icon; every other color, including
                            // Unknown, falls through to black. The iPhone5 and iPad cases below
                            // follow the same two-way rule.
                            if (DeviceColor == DeviceColors.White)
                            {
                                return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 4s/iphone4s-silver.png", UriKind.RelativeOrAbsolute));
                            }
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 4s/iphone4s-black.png", UriKind.RelativeOrAbsolute));
                        }
                    case DeviceTypes.iPhone5:
                        {
                            if (DeviceColor == DeviceColors.White)
                            {
                                return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5/iphone5-silver.png", UriKind.RelativeOrAbsolute));
                            }
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5/iphone5-black.png", UriKind.RelativeOrAbsolute));
                        }
                    case DeviceTypes.iPhone5c:
                        {
                            // Pink selects the coral icon, matching GetDeviceFrameFromString,
                            // which also maps "coral" to Pink. Blue and any unlisted color fall to
                            // the blue icon.
                            switch (DeviceColor)
                            {
                                case DeviceColors.Pink:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5c/iphone5c-coral.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Green:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5c/iphone5c-green.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.White:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5c/iphone5c-white.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Yellow:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5c/iphone5c-yellow.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5c/iphone5c-blue.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    case DeviceTypes.iPhone5s:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-black.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // iPhoneSe reuses the iPhone5s icons for Gold, Silver and the default. Only
                    // RoseGold has an icon of its own.
                    case DeviceTypes.iPhoneSe:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.RoseGold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone SE/iphone-se-rose-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 5s/iphone5s-black.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // iPhone6 and iPhone6Plus share icons. Any color other than Gold or Silver,
                    // SpaceGray included, gets the space-grey icon.
                    case DeviceTypes.iPhone6:
                    case DeviceTypes.iPhone6Plus:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-space-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // Same as the iPhone6 group, plus RoseGold, which reads from the "6s" folder.
                    case DeviceTypes.iPhone6s:
                    case DeviceTypes.iPhone6sPlus:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.RoseGold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6s_6s Plus/iphone6s-rose-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-space-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }

                    // Red and RoseGold share the rose-gold icon. Black and JetBlack reach the
                    // default space-grey icon.
                    case DeviceTypes.iPhone7Plus:
                    case DeviceTypes.iPhone7:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Red:
                                case DeviceColors.RoseGold:
                                {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6s_6s Plus/iphone6s-rose-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-space-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }

                    // The iPhone8 family has Gold, Silver and a default, matching the three colors
                    // the catalog has for it: Gold, Silver and SpaceGray.
                    case DeviceTypes.iPhone8:
                    case DeviceTypes.iPhone8Plus:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone 6_6 Plus/iphone6-space-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // Whatever the color, execution reaches the single icon returned after the
                    // inner switch, so Silver and SpaceGray frames share one icon.
                    case DeviceTypes.iPhoneX:
                    {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Silver:
                                    break;
                                case DeviceColors.SpaceGray:
                                    break;
                            }
                            {
                                return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPhone X/iphone-x.png", UriKind.RelativeOrAbsolute));
                            }

                        }
                    case DeviceTypes.iPad:
                        {
                            if (DeviceColor == DeviceColors.White)
                            {
                                return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-silver.png", UriKind.RelativeOrAbsolute));
                            }
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-black.png", UriKind.RelativeOrAbsolute));
                        }
                    // iPadAir and iPadPro share the four iPad icons; White has an icon separate
                    // from Silver here.
                    case DeviceTypes.iPadAir:
                    case DeviceTypes.iPadPro:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.White:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-white.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-black.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // The RoseGold icon for these two types comes from the "iPad Pro" folder.
                    // Every other color reuses the iPad icons.
                    case DeviceTypes.iPadPro9_7:
                    case DeviceTypes.iPadPro10_5:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.RoseGold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad Pro/ipad-rose-gold@2x.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad_iPad Air/ipad-black.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    case DeviceTypes.iPadmini:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Gold:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad Mini/ipad-mini-gold.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Silver:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad Mini/ipad-mini-silver.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.White:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad Mini/ipad-mini-white.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPad Mini/ipad-mini-black.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // White maps to the light-grey icon, and Black plus every other unlisted color
                    // to dark grey, matching the light-grey and dark-grey file names the catalog
                    // uses for these colors.
                    case DeviceTypes.iPod:
                        {
                            switch (DeviceColor)
                            {
                                case DeviceColors.Blue:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-blue.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Pink:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-pink.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Red:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-red.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.White:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-light-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                                case DeviceColors.Yellow:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-yellow.png", UriKind.RelativeOrAbsolute));
                                    }
                                default:
                                    {
                                        return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/iPod Touch/ipod-dark-grey.png", UriKind.RelativeOrAbsolute));
                                    }
                            }
                        }
                    // All eight Android types share one icon whatever their color or ratio. These
                    // are the same eight that IsCastDeviceType accepts.
                    case DeviceTypes.GalaxyS8:
                    case DeviceTypes.Pixel:
                    case DeviceTypes.Pixel2:
                    case DeviceTypes.Pixel2XL:
                    case DeviceTypes.PixelC:
                    case DeviceTypes.GalaxyPhone:
                    case DeviceTypes.GalaxyTab:
                    case DeviceTypes.NexusPhone:
                        {
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/Chromecast_Android/chromecast-android.png", UriKind.RelativeOrAbsolute));
                        }
                    case DeviceTypes.MacDesktop:
                        {
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/Laptop/macbook.png", UriKind.RelativeOrAbsolute));
                        }
                    case DeviceTypes.PCDesktop:
                        {
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/Laptop/pc-laptop.png", UriKind.RelativeOrAbsolute));
                        }
                    // The webcam icon comes from the menu resources, not from the device-frame
                    // icons.
                    case DeviceTypes.Webcam:
                        {
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Menu/cam-off.png", UriKind.RelativeOrAbsolute));
                        }
                    // LocalDisplay, Unknown and any value not listed above get the screen-only
                    // icon.
                    case DeviceTypes.LocalDisplay:
                    default:
                        {
                            return BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Device Frames Small/Screen ONLY/screen-only.png", UriKind.RelativeOrAbsolute));
                        }
                }
            }
        }

        /// <summary>
        /// Stored only. The catalog sets it for iPhoneX and GalaxyS8 frames.
        /// </summary>
        public bool IgnoreTopResizeRegions
        {
            get
            {
                return _IgnoreTopResizeRegions;
            }
            set
            {
                _IgnoreTopResizeRegions = value;
                NotifyPropertyChanged("IgnoreTopResizeRegions");
            }
        }

        public string ImageFileName
        {
            get
            {
                return _ImageFileName;
            }
            set
            {
                _ImageFileName = value;
                NotifyPropertyChanged("ImageFileName");
            }
        }

        public Thickness InsetMargins
        {
            get
            {
                return _InsetMargins;
            }
            set
            {
                _InsetMargins = value;
                NotifyPropertyChanged("InsetMargins");
            }
        }

        /// <summary>
        /// Top plus bottom inset. For the iPad frames, after doubling, this is 240 + 244 = 484
        /// pixels of frame above and below the screen.
        /// </summary>
        public double InsetMarginsTotalHeight
        {
            get
            {
                return (InsetMargins.Top + InsetMargins.Bottom);
            }
        }

        /// <summary>
        /// Left plus right inset. For the iPad frames, after doubling, this is 230 + 226 = 456.
        /// </summary>
        public double InsetMarginsTotalWidth
        {
            get
            {
                return (InsetMargins.Left + InsetMargins.Right);
            }
        }

        /// <summary>
        /// AspectRatio depends on this and on NativeResolutionWidth. The setter notifies only
        /// "NativeResolutionHeight".
        /// </summary>
        public double NativeResolutionHeight
        {
            get
            {
                return _NativeResolutionHeight;
            }
            set
            {
                _NativeResolutionHeight = value;
                NotifyPropertyChanged("NativeResolutionHeight");
            }
        }

        public double NativeResolutionWidth
        {
            get
            {
                return _NativeResolutionWidth;
            }
            set
            {
                _NativeResolutionWidth = value;
                NotifyPropertyChanged("NativeResolutionWidth");
            }
        }

        /// <summary>
        /// Desktop and LocalDisplay categories read "Desktop" and Webcam reads "Webcam". Every
        /// other frame joins the type display name and the color name with a space, so an iPhone7
        /// JetBlack frame gives "iPhone 7 Jet Black". Display names merge some types: iPadPro9_7
        /// Gold and iPadPro Gold both give "iPad Pro Gold".
        /// </summary>
        public string Name
        {
            get
            {
                switch (DeviceCategory)
                {
                    case DeviceCategories.Desktop:
                    case DeviceCategories.LocalDisplay:
                        return "Desktop";
                    case DeviceCategories.Webcam:
                        return "Webcam";
                    default:
                        {
                            // If GetDeviceTypeName returns null, as for DeviceTypes.Unknown, C#
                            // concatenation treats null as empty and the result is just " " plus
                            // the color, for example " Black".
                            return GetDeviceTypeName(DeviceType) + " " + GetDeviceColorName(DeviceColor);
                        }
                }
            }
        }

        public Thickness OutsetMargins
        {
            get
            {
                return _OutsetMargins;
            }
            set
            {
                _OutsetMargins = value;
                NotifyPropertyChanged("OutsetMargins");
            }
        }

        public bool RoundAllHeaderCorners
        {
            get
            {
                return _RoundAllHeaderCorners;
            }
            set
            {
                _RoundAllHeaderCorners = value;
                NotifyPropertyChanged("RoundAllHeaderCorners");
            }
        }

        public bool UseLargerResizeGrips
        {
            get
            {
                return _UseLargerResizeGrips;
            }
            set
            {
                _UseLargerResizeGrips = value;
                NotifyPropertyChanged("UseLargerResizeGrips");
            }
        }
        #endregion

        /// <summary>
        /// An overload taking DeviceFrame, not an override of object.Equals. It matches on
        /// reference identity or on equal category, type, color and cast ratio. File name, margins,
        /// resolution and flags are not compared.
        /// </summary>
        public bool Equals(DeviceFrame frame)
        {
            if (this == frame)
            {
                return true;
            }

            if ((frame.DeviceCategory == DeviceCategory) && (frame.DeviceType == DeviceType) && (frame.DeviceColor == DeviceColor) && (frame.CastRatio == CastRatio))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Filters the shared catalog, which may trigger its first build, and returns a new
        /// collection on each call.
        /// </summary>
        private ObservableCollection<DeviceFrame> GetAlternateDeviceFrames()
        {
            ObservableCollection<DeviceFrame> retval = null;

            // Keeps frames in the same category whose aspect ratio is equal or differs by strictly
            // less than 0.05 in either direction. A difference of exactly 0.05 is excluded. For
            // example, a 0.5625 frame keeps a candidate at 0.5622 (difference 0.0003) and rejects
            // one at 0.4618. This frame matches itself, so its own entry is in the result.
            IEnumerable<DeviceFrame> result = AllDeviceFrames.Where(frm => (frm.DeviceCategory == DeviceCategory) && ((frm.AspectRatio == AspectRatio) || ((frm.AspectRatio < AspectRatio) && ((frm.AspectRatio + 0.05) > AspectRatio)) || ((frm.AspectRatio > AspectRatio) && ((frm.AspectRatio - 0.05) < AspectRatio))));

            // ChromecastAndroid replaces the aspect test with an exact cast-ratio match across all
            // five types in that category. A 16:9 GalaxyPhone frame gets 11 alternates: Pixel (3),
            // Pixel2 (3), GalaxyPhone (2), GalaxyTab (2) and NexusPhone (1). The first query is
            // deferred LINQ and is never enumerated once it is replaced here.
            if (DeviceCategory == DeviceCategories.ChromecastAndroid)
            {
                result = AllDeviceFrames.Where(frm => (frm.DeviceCategory == DeviceCategory) && (frm.CastRatio == CastRatio));
            }

            if (result != null)
            {
                // With no match the method returns null rather than an empty collection, so
                // callers of AlternateDeviceFrames must handle null.
                if (result.Any())
                {
                    retval = new ObservableCollection<DeviceFrame>();
                    // LINQ OrderBy is stable, so frames with the same type keep their catalog
                    // order, and colors stay in the order GetAllDeviceFrames lists them.
                    foreach (DeviceFrame frame in result.OrderBy(f => f.DeviceTypeOrderingIndex))
                    {
                        retval.Add(frame);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns null for a null or empty file name. Otherwise it builds a pack URI to
        /// Resources/Frames inside the executing assembly and appends ImageFileName unchanged,
        /// spaces and subfolders included.
        /// </summary>
        public Uri GetFrameImageSourceUri()
        {
            if (string.IsNullOrEmpty(ImageFileName))
            {
                return null;
            }

            return new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Frames/" + ImageFileName, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Assigns through the public setters, so each assignment raises its change notification.
        /// ImageFileName must not be null, because ToUpper is called on it next. Every catalog
        /// entry passes a non-empty name.
        /// </summary>
        private void InitializeDeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, string imageFileName, Thickness insetMargins, double nativeResolutionWidth, double nativeResolutionHeight, CornerRadius cornerRadius, Thickness outsetMargins, bool useLargerResizeGrips, CastDeviceRatio castRatio, bool roundAllHeaderCorners, bool ignoreTopResizeRegions)
        {
            DeviceType = deviceType;
            DeviceColor = deviceColor;
            CastRatio = castRatio;
            NativeResolutionWidth = nativeResolutionWidth;
            NativeResolutionHeight = nativeResolutionHeight;
            ImageFileName = imageFileName;

            // Upper-casing makes the "@2X" test case-insensitive, so "@2x" matches. Insets, corner
            // radius and outsets are then all doubled, for example IPHONE6PLUS insets (84, 309,
            // 87, 315) become (168, 618, 174, 630). Images without the marker keep the numbers as
            // written.
            if (ImageFileName.ToUpper().Contains("@2X"))
            {
                InsetMargins = ConvertMarginsFor2x(insetMargins);
                CornerRadius = ConvertCornerRadiusFor2x(cornerRadius);
                OutsetMargins = ConvertMarginsFor2x(outsetMargins);
            }
            else
            {
                InsetMargins = insetMargins;
                CornerRadius = cornerRadius;
                OutsetMargins = outsetMargins;
            }

            // These three flags are never scaled; only geometry depends on the "@2X" marker.
            UseLargerResizeGrips = useLargerResizeGrips;
            RoundAllHeaderCorners = roundAllHeaderCorners;
            IgnoreTopResizeRegions = ignoreTopResizeRegions;
        }

        /// <summary>
        /// The flag is set before the URI is built, so even a failed or empty attempt marks the
        /// image as loaded and FrameImageSource will not call this again.
        /// </summary>
        private ImageSource LoadFrameImageSource()
        {
            FrameImageSourceLoaded = true;
            ImageSource retval = null;
            Uri uri = GetFrameImageSourceUri();
            if (uri != null)
            {
                retval = BitmapFrame.Create(uri);
            }
            return retval;
        }

        /// <summary>
        /// Doubles each corner and keeps the (topLeft, topRight, bottomRight, bottomLeft) order, so
        /// IPHONE6PLUS_CORNERRADIUS (150, 150, 170, 170) becomes (300, 300, 340, 340). The argument
        /// is a struct copy, so reassigning it does not affect the caller's value.
        /// </summary>
        public static CornerRadius ConvertCornerRadiusFor2x(CornerRadius cornerRadius)
        {
            cornerRadius = new CornerRadius(cornerRadius.TopLeft * 2, cornerRadius.TopRight * 2, cornerRadius.BottomRight * 2, cornerRadius.BottomLeft * 2);
            return cornerRadius;
        }

        /// <summary>
        /// Doubles all four sides, for example IPAD_FRAMEOUTSETS (10, 6, 10, 5.5) becomes (20, 12,
        /// 20, 11). It is public and static, so code outside this class can scale margins the same
        /// way.
        /// </summary>
        public static Thickness ConvertMarginsFor2x(Thickness margin)
        {
            margin = new Thickness(margin.Left * 2, margin.Top * 2, margin.Right * 2, margin.Bottom * 2);
            return margin;
        }

        private static ObservableCollection<DeviceFrame> GetAllDeviceFrames()
        {
            // If the catalog is already built, this returns the cached collection through
            // AllDeviceFrames instead of building a second one.
            if (AllDeviceFramesInitialized)
            {
                return AllDeviceFrames;
            }

            // The flag is set before the list is built and before AllDeviceFrames stores it.
            // Constructors called in the list below must not read AllDeviceFrames, because at that
            // point they would get null.
            AllDeviceFramesInitialized = true;

            // List order is significant. GetDeviceFrame returns the first entry matching type,
            // color and ratio, and GetAlternateDeviceFrames keeps this order among frames of the
            // same type. Every Android entry carries a ratio other than Unknown, so looking up an
            // Android type with the Unknown ratio finds nothing. For every device type listed, at
            // least one entry exists in the color that GetDefaultDeviceColorByDeviceType returns.
            return new ObservableCollection<DeviceFrame> {
                new DeviceFrame(DeviceTypes.iPad, DeviceColors.Black, "iPad/iPad-black@2x.png", IPAD_FRAMEINSETS, 768, 1024, IPAD_CORNERRADIUS, IPAD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPad, DeviceColors.White, "iPad/iPad-white@2x.png", IPAD_FRAMEINSETS, 768, 1024, IPAD_CORNERRADIUS, IPAD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadAir, DeviceColors.Gold, "iPad Air/iPad-Air-2-gold@2x.png", IPADAIR_FRAMEINSETS, 1536, 2048, IPADAIR_CORNERRADIUS, IPADAIR_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadAir, DeviceColors.Silver, "iPad Air/iPad-Air-2-silver@2x.png", IPADAIR_FRAMEINSETS, 1536, 2048, IPADAIR_CORNERRADIUS, IPADAIR_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadAir, DeviceColors.SpaceGray, "iPad Air/iPad-Air-2-space-grey@2x.png", IPADAIR_FRAMEINSETS, 1536, 2048, IPADAIR_CORNERRADIUS, IPADAIR_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadAir, DeviceColors.Black, "iPad Air/iPad-Air-black@2x.png", IPADAIR_FRAMEINSETS, 1536, 2048, IPADAIR_CORNERRADIUS, IPADAIR_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadAir, DeviceColors.White, "iPad Air/iPad-Air-white@2x.png", IPADAIR_FRAMEINSETS, 1536, 2048, IPADAIR_CORNERRADIUS, IPADAIR_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadmini, DeviceColors.Gold, "iPad Mini/iPad-Mini3-gold@2x.png", IPADMINI_FRAMEINSETS, 768, 1024, IPADMINI_CORNERRADIUS, IPADMINI_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadmini, DeviceColors.Silver, "iPad Mini/iPad-Mini3-silver@2x.png", IPADMINI_FRAMEINSETS, 768, 1024, IPADMINI_CORNERRADIUS, IPADMINI_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadmini, DeviceColors.SpaceGray, "iPad Mini/iPad-Mini3-space-grey@2x.png", IPADMINI_FRAMEINSETS, 768, 1024, IPADMINI_CORNERRADIUS, IPADMINI_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadmini, DeviceColors.Black, "iPad Mini/iPad-Mini3-black@2x.png", IPADMINI_FRAMEINSETS, 768, 1024, IPADMINI_CORNERRADIUS, IPADMINI_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadmini, DeviceColors.White, "iPad Mini/iPad-Mini3-white@2x.png", IPADMINI_FRAMEINSETS, 768, 1024, IPADMINI_CORNERRADIUS, IPADMINI_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro, DeviceColors.Gold, "iPad Pro/iPad-Pro-gold@2x.png", IPADPRO_FRAMEINSETS, 2048, 2732, IPADPRO_CORNERRADIUS, IPADPRO_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro, DeviceColors.Silver, "iPad Pro/iPad-Pro-silver@2x.png", IPADPRO_FRAMEINSETS, 2048, 2732, IPADPRO_CORNERRADIUS, IPADPRO_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro, DeviceColors.SpaceGray, "iPad Pro/iPad-Pro-black@2x.png", IPADPRO_FRAMEINSETS, 2048, 2732, IPADPRO_CORNERRADIUS, IPADPRO_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro9_7, DeviceColors.Gold, "iPad Pro 9.7/iPad-Pro-9_75-gold@2x.png", IPADPRO9_7_FRAMEINSETS, 1536, 2048, IPADPRO9_7_CORNERRADIUS, IPADPRO9_7_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro9_7, DeviceColors.RoseGold, "iPad Pro 9.7/iPad-Pro-9_75-rose-gold@2x.png", IPADPRO9_7_FRAMEINSETS, 1536, 2048, IPADPRO9_7_CORNERRADIUS, IPADPRO9_7_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro9_7, DeviceColors.Silver, "iPad Pro 9.7/iPad-Pro-9_75-silver@2x.png", IPADPRO9_7_FRAMEINSETS, 1536, 2048, IPADPRO9_7_CORNERRADIUS, IPADPRO9_7_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro9_7, DeviceColors.SpaceGray, "iPad Pro 9.7/iPad-Pro-9_75-black@2x.png", IPADPRO9_7_FRAMEINSETS, 1536, 2048, IPADPRO9_7_CORNERRADIUS, IPADPRO9_7_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro10_5, DeviceColors.Gold, "iPad Pro 10.5/iPad-Pro-10_5-gold@2x.png", IPADPRO10_5_FRAMEINSETS, IPADPRO10_5_DISPLAYWIDTH, IPADPRO10_5_DISPLAYHEIGHT, IPADPRO10_5_CORNERRADIUS, IPADPRO10_5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro10_5, DeviceColors.RoseGold, "iPad Pro 10.5/iPad-Pro-10_5-rose-gold@2x.png", IPADPRO10_5_FRAMEINSETS, IPADPRO10_5_DISPLAYWIDTH, IPADPRO10_5_DISPLAYHEIGHT, IPADPRO10_5_CORNERRADIUS, IPADPRO10_5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro10_5, DeviceColors.Silver, "iPad Pro 10.5/iPad-Pro-10_5-silver@2x.png", IPADPRO10_5_FRAMEINSETS, IPADPRO10_5_DISPLAYWIDTH, IPADPRO10_5_DISPLAYHEIGHT, IPADPRO10_5_CORNERRADIUS, IPADPRO10_5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPadPro10_5, DeviceColors.SpaceGray, "iPad Pro 10.5/iPad-Pro-10_5-black@2x.png", IPADPRO10_5_FRAMEINSETS, IPADPRO10_5_DISPLAYWIDTH, IPADPRO10_5_DISPLAYHEIGHT, IPADPRO10_5_CORNERRADIUS, IPADPRO10_5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone4s, DeviceColors.Black, "iPhone 4s/UPDATED-iPhone-4s-black@2x.png", IPHONE4_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE4_DISPLAYHEIGHT, IPHONE4_CORNERRADIUS, IPHONE4_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone4s, DeviceColors.White, "iPhone 4s/UPDATED-iPhone-4s-white@2x.png", IPHONE4_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE4_DISPLAYHEIGHT, IPHONE4_CORNERRADIUS, IPHONE4_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5, DeviceColors.Black, "iPhone 5/iPhone-5-black@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5, DeviceColors.White, "iPhone 5/iPhone-5-white-new@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5c, DeviceColors.Blue, "iPhone 5c/iPhone5c-blue@2x.png", IPHONE5C_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5C_CORNERRADIUS, IPHONE5C_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5c, DeviceColors.Green, "iPhone 5c/iPhone5c-green@2x.png", IPHONE5C_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5C_CORNERRADIUS, IPHONE5C_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5c, DeviceColors.Pink, "iPhone 5c/iPhone5c-coral@2x.png", IPHONE5C_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5C_CORNERRADIUS, IPHONE5C_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5c, DeviceColors.White, "iPhone 5c/iPhone5c-white@2x.png", IPHONE5C_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5C_CORNERRADIUS, IPHONE5C_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5c, DeviceColors.Yellow, "iPhone 5c/iPhone5c-yellow@2x.png", IPHONE5C_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5C_CORNERRADIUS, IPHONE5C_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5s, DeviceColors.Gold, "iPhone 5s/iPhone-5s-gold@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5s, DeviceColors.Silver, "iPhone 5s/iPhone-5s-silver@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhone5s, DeviceColors.SpaceGray, "iPhone 5s/iPhone-5s-black@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPhoneSe, DeviceColors.Gold, "iPhone SE/iPhone-se-gold@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhoneSe, DeviceColors.Silver, "iPhone SE/iPhone-se-silver@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhoneSe, DeviceColors.SpaceGray, "iPhone SE/iPhone-se-black@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhoneSe, DeviceColors.RoseGold, "iPhone SE/iPhone-se-rose-gold@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPHONE5_CORNERRADIUS, IPHONE5_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6, DeviceColors.Gold, "iPhone 6/iPhone6-gold@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6, DeviceColors.Silver, "iPhone 6/iPhone6-silver@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6, DeviceColors.SpaceGray, "iPhone 6/iPhone6-grey@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6Plus, DeviceColors.Gold, "iPhone 6 Plus/iPhone6plus-gold@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6Plus, DeviceColors.Silver, "iPhone 6 Plus/iPhone6plus-silver@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6Plus, DeviceColors.SpaceGray, "iPhone 6 Plus/iPhone6plus-grey@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6s, DeviceColors.Gold, "iPhone 6/iPhone6-gold@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6s, DeviceColors.RoseGold, "iPhone 6s/iPhone6s-rose-gold@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6s, DeviceColors.Silver, "iPhone 6/iPhone6-silver@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6s, DeviceColors.SpaceGray, "iPhone 6/iPhone6-grey@2x.png", IPHONE6_FRAMEINSETS, IPHONE6_DISPLAYWIDTH, IPHONE6_DISPLAYHEIGHT, IPHONE6_CORNERRADIUS, IPHONE6_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6sPlus, DeviceColors.Gold, "iPhone 6 Plus/iPhone6plus-gold@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6sPlus, DeviceColors.RoseGold, "iPhone 6s Plus/iPhone6splus-rose-gold@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6sPlus, DeviceColors.Silver, "iPhone 6 Plus/iPhone6plus-silver@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone6sPlus, DeviceColors.SpaceGray, "iPhone 6 Plus/iPhone6plus-grey@2x.png", IPHONE6PLUS_FRAMEINSETS, IPHONE6PLUS_DISPLAYWIDTH, IPHONE6PLUS_DISPLAYHEIGHT, IPHONE6PLUS_CORNERRADIUS, IPHONE6PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.Black, "iPhone 7/iPhone7-black@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.Gold, "iPhone 7/iPhone7-gold@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.JetBlack, "iPhone 7/iPhone7-jet-black@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.Red, "iPhone 7/iPhone7-RED@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.RoseGold, "iPhone 7/iPhone7-rose-gold@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7, DeviceColors.Silver, "iPhone 7/iPhone7-silver@2x.png", IPHONE7_FRAMEINSETS, IPHONE7_DISPLAYWIDTH, IPHONE7_DISPLAYHEIGHT, IPHONE7_CORNERRADIUS, IPHONE7_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.Black, "iPhone 7 Plus/iPhone7plus-black@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.Gold, "iPhone 7 Plus/iPhone7plus-gold@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.JetBlack, "iPhone 7 Plus/iPhone7plus-jet-black@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.Red, "iPhone 7 Plus/iPhone7plus-red@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.RoseGold, "iPhone 7 Plus/iPhone7plus-rose-gold@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone7Plus, DeviceColors.Silver, "iPhone 7 Plus/iPhone7plus-silver@2x.png", IPHONE7PLUS_FRAMEINSETS, IPHONE7PLUS_DISPLAYWIDTH, IPHONE7PLUS_DISPLAYHEIGHT, IPHONE7PLUS_CORNERRADIUS, IPHONE7PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8, DeviceColors.SpaceGray, "iPhone 8/iPhone8-black@2x.png", IPHONE8_FRAMEINSETS, IPHONE8_DISPLAYWIDTH, IPHONE8_DISPLAYHEIGHT, IPHONE8_CORNERRADIUS, IPHONE8_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8, DeviceColors.Gold, "iPhone 8/iPhone8-gold@2x.png", IPHONE8_FRAMEINSETS, IPHONE8_DISPLAYWIDTH, IPHONE8_DISPLAYHEIGHT, IPHONE8_CORNERRADIUS, IPHONE8_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8, DeviceColors.Silver, "iPhone 8/iPhone8-silver@2x.png", IPHONE8_FRAMEINSETS, IPHONE8_DISPLAYWIDTH, IPHONE8_DISPLAYHEIGHT, IPHONE8_CORNERRADIUS, IPHONE8_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8Plus, DeviceColors.SpaceGray, "iPhone 8 Plus/iPhone8plus-black@2x.png", IPHONE8PLUS_FRAMEINSETS, IPHONE8PLUS_DISPLAYWIDTH, IPHONE8PLUS_DISPLAYHEIGHT, IPHONE8PLUS_CORNERRADIUS, IPHONE8PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8Plus, DeviceColors.Gold, "iPhone 8 Plus/iPhone8plus-gold@2x.png", IPHONE8PLUS_FRAMEINSETS, IPHONE8PLUS_DISPLAYWIDTH, IPHONE8PLUS_DISPLAYHEIGHT, IPHONE8PLUS_CORNERRADIUS, IPHONE8PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhone8Plus, DeviceColors.Silver, "iPhone 8 Plus/iPhone8plus-silver@2x.png", IPHONE8PLUS_FRAMEINSETS, IPHONE8PLUS_DISPLAYWIDTH, IPHONE8PLUS_DISPLAYHEIGHT, IPHONE8PLUS_CORNERRADIUS, IPHONE8PLUS_FRAMEOUTSETS, true),
                new DeviceFrame(DeviceTypes.iPhoneX, DeviceColors.SpaceGray, "iPhone X/iPhone-X-frame-full@2x.png", IPHONEX_FRAMEINSETS, IPHONEX_DISPLAYWIDTH, IPHONEX_DISPLAYHEIGHT, IPHONEX_CORNERRADIUS, IPHONEX_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatioUnknown, true, true),
                new DeviceFrame(DeviceTypes.iPhoneX, DeviceColors.Silver, "iPhone X/iPhone-X-frame-full@2x.png", IPHONEX_FRAMEINSETS, IPHONEX_DISPLAYWIDTH, IPHONEX_DISPLAYHEIGHT, IPHONEX_CORNERRADIUS, IPHONEX_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatioUnknown, true, true),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.Black, "iPod Touch/iPod-Touch-dark-grey@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.Blue, "iPod Touch/iPod-Touch-blue@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.Red, "iPod Touch/iPod-Touch-red@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.Pink, "iPod Touch/iPod-Touch-pink@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.White, "iPod Touch/iPod-Touch-light-grey@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.iPod, DeviceColors.Yellow, "iPod Touch/iPod-Touch-yellow@2x.png", IPHONE5_FRAMEINSETS, IPHONE5_DISPLAYWIDTH, IPHONE5_DISPLAYHEIGHT, IPOD_CORNERRADIUS, IPOD_FRAMEOUTSETS),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.Black, "Android/Galaxy Phone/b-s-3-2@2x.png", GALAXY_PHONE_3_2_FRAMEINSETS, GALAXY_PHONE_3_2_DISPLAYWIDTH, GALAXY_PHONE_3_2_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio3_2),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.White, "Android/Galaxy Phone/w-s-3-2@2x.png", GALAXY_PHONE_3_2_FRAMEINSETS, GALAXY_PHONE_3_2_DISPLAYWIDTH, GALAXY_PHONE_3_2_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio3_2),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.Black, "Android/Galaxy Phone/b-s-4-3@2x.png", GALAXY_PHONE_4_3_FRAMEINSETS, GALAXY_PHONE_4_3_DISPLAYWIDTH, GALAXY_PHONE_4_3_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio4_3),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.White, "Android/Galaxy Phone/w-s-4-3@2x.png", GALAXY_PHONE_4_3_FRAMEINSETS, GALAXY_PHONE_4_3_DISPLAYWIDTH, GALAXY_PHONE_4_3_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio4_3),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.Black, "Android/Galaxy Phone/b-s-5-3@2x.png", GALAXY_PHONE_5_3_FRAMEINSETS, GALAXY_PHONE_5_3_DISPLAYWIDTH, GALAXY_PHONE_5_3_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio5_3),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.White, "Android/Galaxy Phone/w-s-5-3@2x.png", GALAXY_PHONE_5_3_FRAMEINSETS, GALAXY_PHONE_5_3_DISPLAYWIDTH, GALAXY_PHONE_5_3_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio5_3),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.Black, "Android/Galaxy Phone/b-s-16-9@2x.png", GALAXY_PHONE_16_9_FRAMEINSETS, GALAXY_PHONE_16_9_DISPLAYWIDTH, GALAXY_PHONE_16_9_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.White, "Android/Galaxy Phone/w-s-16-9@2x.png", GALAXY_PHONE_16_9_FRAMEINSETS, GALAXY_PHONE_16_9_DISPLAYWIDTH, GALAXY_PHONE_16_9_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.Black, "Android/Galaxy Phone/b-s-16-10@2x.png", GALAXY_PHONE_16_10_FRAMEINSETS, GALAXY_PHONE_16_10_DISPLAYWIDTH, GALAXY_PHONE_16_10_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_10),
                new DeviceFrame(DeviceTypes.GalaxyPhone, DeviceColors.White, "Android/Galaxy Phone/w-s-16-10@2x.png", GALAXY_PHONE_16_10_FRAMEINSETS, GALAXY_PHONE_16_10_DISPLAYWIDTH, GALAXY_PHONE_16_10_DISPLAYHEIGHT, GALAXY_PHONE_CORNERRADIUS, GALAXY_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_10),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.Black, "Android/Galaxy Tablet/b-t-3-2@2x.png", GALAXY_TABLET_3_2_FRAMEINSETS, GALAXY_TABLET_3_2_DISPLAYWIDTH, GALAXY_TABLET_3_2_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio3_2),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.White, "Android/Galaxy Tablet/w-t-3-2@2x.png", GALAXY_TABLET_3_2_FRAMEINSETS, GALAXY_TABLET_3_2_DISPLAYWIDTH, GALAXY_TABLET_3_2_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio3_2),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.Black, "Android/Galaxy Tablet/b-t-4-3@2x.png", GALAXY_TABLET_4_3_FRAMEINSETS, GALAXY_TABLET_4_3_DISPLAYWIDTH, GALAXY_TABLET_4_3_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio4_3),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.White, "Android/Galaxy Tablet/w-t-4-3@2x.png", GALAXY_TABLET_4_3_FRAMEINSETS, GALAXY_TABLET_4_3_DISPLAYWIDTH, GALAXY_TABLET_4_3_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio4_3),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.Black, "Android/Galaxy Tablet/b-t-5-3@2x.png", GALAXY_TABLET_5_3_FRAMEINSETS, GALAXY_TABLET_5_3_DISPLAYWIDTH, GALAXY_TABLET_5_3_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio5_3),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.White, "Android/Galaxy Tablet/w-t-5-3@2x.png", GALAXY_TABLET_5_3_FRAMEINSETS, GALAXY_TABLET_5_3_DISPLAYWIDTH, GALAXY_TABLET_5_3_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio5_3),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.Black, "Android/Galaxy Tablet/b-t-16-9@2x.png", GALAXY_TABLET_16_9_FRAMEINSETS, GALAXY_TABLET_16_9_DISPLAYWIDTH, GALAXY_TABLET_16_9_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.White, "Android/Galaxy Tablet/w-t-16-9@2x.png", GALAXY_TABLET_16_9_FRAMEINSETS, GALAXY_TABLET_16_9_DISPLAYWIDTH, GALAXY_TABLET_16_9_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.Black, "Android/Galaxy Tablet/b-t-16-10@2x.png", GALAXY_TABLET_16_10_FRAMEINSETS, GALAXY_TABLET_16_10_DISPLAYWIDTH, GALAXY_TABLET_16_10_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_10),
                new DeviceFrame(DeviceTypes.GalaxyTab, DeviceColors.White, "Android/Galaxy Tablet/w-t-16-10@2x.png", GALAXY_TABLET_16_10_FRAMEINSETS, GALAXY_TABLET_16_10_DISPLAYWIDTH, GALAXY_TABLET_16_10_DISPLAYHEIGHT, GALAXY_TABLET_CORNERRADIUS, GALAXY_TABLET_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_10),
                new DeviceFrame(DeviceTypes.NexusPhone, DeviceColors.Black, "Android/Nexus Phone/n-3-2@2x.png", NEXUS_PHONE_3_2_FRAMEINSETS, NEXUS_PHONE_3_2_DISPLAYWIDTH, NEXUS_PHONE_3_2_DISPLAYHEIGHT, NEXUS_PHONE_CORNERRADIUS, NEXUS_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio3_2),
                new DeviceFrame(DeviceTypes.NexusPhone, DeviceColors.Black, "Android/Nexus Phone/n-4-3@2x.png", NEXUS_PHONE_4_3_FRAMEINSETS, NEXUS_PHONE_4_3_DISPLAYWIDTH, NEXUS_PHONE_4_3_DISPLAYHEIGHT, NEXUS_PHONE_CORNERRADIUS, NEXUS_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio4_3),
                new DeviceFrame(DeviceTypes.NexusPhone, DeviceColors.Black, "Android/Nexus Phone/n-5-3@2x.png", NEXUS_PHONE_5_3_FRAMEINSETS, NEXUS_PHONE_5_3_DISPLAYWIDTH, NEXUS_PHONE_5_3_DISPLAYHEIGHT, NEXUS_PHONE_CORNERRADIUS, NEXUS_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio5_3),
                new DeviceFrame(DeviceTypes.NexusPhone, DeviceColors.Black, "Android/Nexus Phone/n-16-9@2x.png", NEXUS_PHONE_16_9_FRAMEINSETS, NEXUS_PHONE_16_9_DISPLAYWIDTH, NEXUS_PHONE_16_9_DISPLAYHEIGHT, NEXUS_PHONE_CORNERRADIUS, NEXUS_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.NexusPhone, DeviceColors.Black, "Android/Nexus Phone/n-16-10@2x.png", NEXUS_PHONE_16_10_FRAMEINSETS, NEXUS_PHONE_16_10_DISPLAYWIDTH, NEXUS_PHONE_16_10_DISPLAYHEIGHT, NEXUS_PHONE_CORNERRADIUS, NEXUS_PHONE_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_10),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.Black, "Android/Galaxy S8/S8-black@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.Blue, "Android/Galaxy S8/S8-blue@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.Gold, "Android/Galaxy S8/S8-gold@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.OrchidGray, "Android/Galaxy S8/S8-o-gray@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.RosePink, "Android/Galaxy S8/S8-rose-pink@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.GalaxyS8, DeviceColors.Silver, "Android/Galaxy S8/S8-silver@2x.png", S8_PHONE_18_5_9_FRAMEINSETS, S8_PHONE_18_5_9_DISPLAYWIDTH, S8_PHONE_18_5_9_DISPLAYHEIGHT, S8_PHONE_CORNERRADIUS, S8_PHONE_18_5_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_5_9, true, true),
                new DeviceFrame(DeviceTypes.Pixel, DeviceColors.Black, "Android/Pixel/pixel-black-16-9@2x.png", PIXEL_PHONE_16_9_FRAMEINSETS, PIXEL_PHONE_16_9_DISPLAYWIDTH, PIXEL_PHONE_16_9_DISPLAYHEIGHT, PIXEL_PHONE_CORNERRADIUS, PIXEL_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel, DeviceColors.Blue, "Android/Pixel/pixel-blue-16-9@2x.png", PIXEL_PHONE_16_9_FRAMEINSETS, PIXEL_PHONE_16_9_DISPLAYWIDTH, PIXEL_PHONE_16_9_DISPLAYHEIGHT, PIXEL_PHONE_CORNERRADIUS, PIXEL_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel, DeviceColors.Silver, "Android/Pixel/pixel-silver-16-9@2x.png", PIXEL_PHONE_16_9_FRAMEINSETS, PIXEL_PHONE_16_9_DISPLAYWIDTH, PIXEL_PHONE_16_9_DISPLAYHEIGHT, PIXEL_PHONE_CORNERRADIUS, PIXEL_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel2, DeviceColors.Black, "Android/Pixel 2/Pixel2-black@2x.png", PIXEL2_PHONE_16_9_FRAMEINSETS, PIXEL2_PHONE_16_9_DISPLAYWIDTH, PIXEL2_PHONE_16_9_DISPLAYHEIGHT, PIXEL2_PHONE_CORNERRADIUS, PIXEL2_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel2, DeviceColors.Blue, "Android/Pixel 2/Pixel2-blue@2x.png", PIXEL2_PHONE_16_9_FRAMEINSETS, PIXEL2_PHONE_16_9_DISPLAYWIDTH, PIXEL2_PHONE_16_9_DISPLAYHEIGHT, PIXEL2_PHONE_CORNERRADIUS, PIXEL2_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel2, DeviceColors.White, "Android/Pixel 2/Pixel2-white@2x.png", PIXEL2_PHONE_16_9_FRAMEINSETS, PIXEL2_PHONE_16_9_DISPLAYWIDTH, PIXEL2_PHONE_16_9_DISPLAYHEIGHT, PIXEL2_PHONE_CORNERRADIUS, PIXEL2_PHONE_16_9_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio16_9),
                new DeviceFrame(DeviceTypes.Pixel2XL, DeviceColors.Black, "Android/Pixel 2XL/Pixel2XL-black@2x.png", PIXEL2XL_PHONE_18_9_FRAMEINSETS, PIXEL2XL_PHONE_18_9_DISPLAYWIDTH, PIXEL2XL_PHONE_18_9_DISPLAYHEIGHT, PIXEL2XL_PHONE_CORNERRADIUS, PIXEL2XL_PHONE_18_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_9),
                new DeviceFrame(DeviceTypes.Pixel2XL, DeviceColors.White, "Android/Pixel 2XL/Pixel2XL-white@2x.png", PIXEL2XL_PHONE_18_9_FRAMEINSETS, PIXEL2XL_PHONE_18_9_DISPLAYWIDTH, PIXEL2XL_PHONE_18_9_DISPLAYHEIGHT, PIXEL2XL_PHONE_CORNERRADIUS, PIXEL2XL_PHONE_18_9_FRAMEOUTSETS, true, CastDeviceRatio.RFCastDeviceRatio18_9),
                new DeviceFrame(DeviceTypes.PixelC, DeviceColors.Black, "Android/Pixel C/PixelC@2x.png", PIXELC_TABLET_64_45_FRAMEINSETS, PIXELC_TABLET_64_45_DISPLAYWIDTH, PIXELC_TABLET_64_45_DISPLAYHEIGHT, PIXELC_TABLET_CORNERRADIUS, PIXELC_TABLET_64_45_FRAMEOUTSETS, false, CastDeviceRatio.RFCastDeviceRatio64_45) };
        }

        /// <summary>
        /// Returns true only for GalaxyS8, Pixel, Pixel2, Pixel2XL, PixelC, GalaxyPhone, GalaxyTab
        /// and NexusPhone, the eight types whose catalog entries all carry a cast ratio. Any other
        /// value, Unknown included, returns false.
        /// </summary>
        public static bool IsCastDeviceType(DeviceTypes type)
        {
            DeviceTypes deviceType = type;
            if ((deviceType != DeviceTypes.GalaxyS8) && (deviceType != DeviceTypes.Pixel) && (deviceType != DeviceTypes.Pixel2) && (deviceType != DeviceTypes.Pixel2XL) && (deviceType != DeviceTypes.PixelC) && (deviceType != DeviceTypes.GalaxyPhone) && (deviceType != DeviceTypes.GalaxyTab) && (deviceType != DeviceTypes.NexusPhone))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Covers five ratios, giving strings such as "16:9". Unknown, 18_5_9, 18_9 and 64_45 give
        /// an empty string, not null. The "16:9" form is the same suffix that
        /// GetDeviceFrameFromString recognizes after "galaxy phone", "galaxy tab" and "nexus".
        /// </summary>
        public static string GetCastRatioString(CastDeviceRatio ratio)
        {
            string ratioString = "";
            switch (ratio)
            {
                case CastDeviceRatio.RFCastDeviceRatio4_3:
                    ratioString = "4:3";
                    break;

                case CastDeviceRatio.RFCastDeviceRatio3_2:
                    ratioString = "3:2";
                    break;

                case CastDeviceRatio.RFCastDeviceRatio16_9:
                    ratioString = "16:9";
                    break;

                case CastDeviceRatio.RFCastDeviceRatio16_10:
                    ratioString = "16:10";
                    break;

                case CastDeviceRatio.RFCastDeviceRatio5_3:
                    ratioString = "5:3";
                    break;
            }
            return ratioString;
        }

        /// <summary>
        /// Maps a client type to the ratio that selects its Android frame variant. Chromecast and
        /// AndroidPhone both get 16:9, and each Nexus variant gets its own ratio. Every unlisted
        /// client type keeps Unknown, which is the ratio carried by non-cast frames, so
        /// GetDefaultDeviceFrame still matches their entries.
        /// </summary>
        public static CastDeviceRatio GetCastDeviceRatioByClientDeviceType(RFWinClientDeviceType deviceType)
        {
            CastDeviceRatio ratio = CastDeviceRatio.RFCastDeviceRatioUnknown;
            switch (deviceType)
            {
                case RFWinClientDeviceType.RFWinClientDeviceTypeChromecast:
                case RFWinClientDeviceType.RFWinClientDeviceTypeAndroidPhone:
                    ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone4_3:
                    ratio = CastDeviceRatio.RFCastDeviceRatio4_3;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone3_2:
                    ratio = CastDeviceRatio.RFCastDeviceRatio3_2;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone16_10:
                    ratio = CastDeviceRatio.RFCastDeviceRatio16_10;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone5_3:
                    ratio = CastDeviceRatio.RFCastDeviceRatio5_3;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeSamsungGalaxyPhoneS8:
                    ratio = CastDeviceRatio.RFCastDeviceRatio18_5_9;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeGooglePixelPhoneXL:
                    ratio = CastDeviceRatio.RFCastDeviceRatio18_9;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeGooglePixelTablet:
                    ratio = CastDeviceRatio.RFCastDeviceRatio64_45;
                    break;
            }
            return ratio;
        }

        /// <summary>
        /// Picks the color used when none is given: SpaceGray for the listed Apple types, Blue for
        /// iPhone5c and Black for everything else. The catalog has an entry in this color for every
        /// type it lists.
        /// </summary>
        public static DeviceColors GetDefaultDeviceColorByDeviceType(DeviceTypes deviceType)
        {
            switch (deviceType)
            {
                case DeviceTypes.iPhoneX:
                case DeviceTypes.iPhone8:
                case DeviceTypes.iPhone8Plus:
                case DeviceTypes.iPhone6s:
                case DeviceTypes.iPhone6sPlus:
                case DeviceTypes.iPhone6:
                case DeviceTypes.iPhone6Plus:
                case DeviceTypes.iPhoneSe:
                case DeviceTypes.iPhone5s:
                case DeviceTypes.iPadAir:
                case DeviceTypes.iPadmini:
                case DeviceTypes.iPadPro:
                case DeviceTypes.iPadPro9_7:
                case DeviceTypes.iPadPro10_5:
                    return DeviceColors.SpaceGray;

                case DeviceTypes.iPhone5c:
                    return DeviceColors.Blue;
            }
            return DeviceColors.Black;
        }

        /// <summary>
        /// Translates the client type into a DeviceTypes value, starting from Unknown, and
        /// separately into a cast ratio, then looks up that type's default color. Any client type
        /// without a case stays DeviceTypes.Unknown. No catalog entry has that type, so the result
        /// is null.
        /// </summary>
        public static DeviceFrame GetDefaultDeviceFrame(RFWinClientDeviceType rfWinClientDeviceType)
        {
            DeviceTypes unknown = DeviceTypes.Unknown;
            switch (rfWinClientDeviceType)
            {
                case RFWinClientDeviceType.RFWinClientDeviceTypeIPad:
                    unknown = DeviceTypes.iPad;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone4s:
                    unknown = DeviceTypes.iPhone4s;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone5:
                    unknown = DeviceTypes.iPhone5;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone5c:
                    unknown = DeviceTypes.iPhone5c;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone5s:
                    unknown = DeviceTypes.iPhone5s;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhoneSE:
                    unknown = DeviceTypes.iPhoneSe;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone6:
                    unknown = DeviceTypes.iPhone6;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone6plus:
                    unknown = DeviceTypes.iPhone6Plus;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone6s:
                    unknown = DeviceTypes.iPhone6s;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone6splus:
                    unknown = DeviceTypes.iPhone6sPlus;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone7:
                    unknown = DeviceTypes.iPhone7;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone7plus:
                    unknown = DeviceTypes.iPhone7Plus;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone8:
                    unknown = DeviceTypes.iPhone8;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhone8plus:
                    unknown = DeviceTypes.iPhone8Plus;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhoneX:
                    unknown = DeviceTypes.iPhoneX;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPhoneiPod:
                case RFWinClientDeviceType.RFWinClientDeviceTypeIPod:
                    unknown = DeviceTypes.iPod;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPadAir:
                    unknown = DeviceTypes.iPadAir;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPadmini:
                    unknown = DeviceTypes.iPadmini;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPadPro:
                    unknown = DeviceTypes.iPadPro;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPad9_7Pro:
                    unknown = DeviceTypes.iPadPro9_7;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeIPad10_5Pro:
                    unknown = DeviceTypes.iPadPro10_5;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeMacDesktop:
                    unknown = DeviceTypes.MacDesktop;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypePCDesktop:
                    unknown = DeviceTypes.PCDesktop;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeWebcam:
                    unknown = DeviceTypes.Webcam;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeLocalDisplay:
                    unknown = DeviceTypes.LocalDisplay;
                    break;

                // Chromecast is mapped explicitly to DeviceTypes.Unknown. Even with the 16:9 ratio
                // from GetCastDeviceRatioByClientDeviceType, the following lookup finds no frame
                // and returns null.
                case RFWinClientDeviceType.RFWinClientDeviceTypeChromecast:
                    unknown = DeviceTypes.Unknown;
                    break;

                // AndroidPhone becomes Pixel. Combined with the 16:9 ratio and the Black default
                // color, it resolves to the Pixel black 16:9 catalog entry.
                case RFWinClientDeviceType.RFWinClientDeviceTypeAndroidPhone:
                    unknown = DeviceTypes.Pixel;
                    break;

                // All four Nexus client types share DeviceTypes.NexusPhone. The ratio from
                // GetCastDeviceRatioByClientDeviceType picks the variant, so NexusPhone4_3
                // resolves to the black 4:3 Nexus entry.
                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone4_3:
                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone3_2:
                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone16_10:
                case RFWinClientDeviceType.RFWinClientDeviceTypeNexusPhone5_3:
                    unknown = DeviceTypes.NexusPhone;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeSamsungGalaxyPhoneS8:
                    unknown = DeviceTypes.GalaxyS8;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeGooglePixelPhoneXL:
                    unknown = DeviceTypes.Pixel2XL;
                    break;

                case RFWinClientDeviceType.RFWinClientDeviceTypeGooglePixelTablet:
                    unknown = DeviceTypes.PixelC;
                    break;
            }
            // The ratio comes from the same client type. For non-Android clients it is Unknown,
            // which matches their catalog entries.
            CastDeviceRatio castDeviceRatioByClientDeviceType = GetCastDeviceRatioByClientDeviceType(rfWinClientDeviceType);
            return GetDefaultDeviceFrame(unknown, castDeviceRatioByClientDeviceType);
        }

        /// <summary>
        /// Passes the Unknown ratio, so it finds frames only for non-Android types. Android types
        /// need the ratio overload.
        /// </summary>
        public static DeviceFrame GetDefaultDeviceFrame(DeviceTypes deviceType)
        {
            return GetDefaultDeviceFrame(deviceType, CastDeviceRatio.RFCastDeviceRatioUnknown);
        }

        /// <summary>
        /// Uses the default color for the type and an exact ratio match. It returns null when the
        /// catalog has no such entry.
        /// </summary>
        public static DeviceFrame GetDefaultDeviceFrame(DeviceTypes deviceType, CastDeviceRatio castDeviceRatio)
        {
            return GetDeviceFrame(deviceType, GetDefaultDeviceColorByDeviceType(deviceType), castDeviceRatio);
        }

        /// <summary>
        /// Roughly the reverse of GetDeviceCategoryByType. Desktop gives MacDesktop and
        /// ChromecastAndroid gives Pixel. Unknown, and any category without a case, gives
        /// DeviceTypes.Unknown.
        /// </summary>
        public static DeviceTypes GetDefaultDeviceTypeByCategory(DeviceCategories deviceCategories)
        {
            switch (deviceCategories)
            {
                case DeviceCategories.iPhone4:
                    return DeviceTypes.iPhone4s;

                case DeviceCategories.iPhone5:
                    return DeviceTypes.iPhone5;

                case DeviceCategories.iPhone5c:
                    return DeviceTypes.iPhone5c;

                case DeviceCategories.iPhone5s:
                    return DeviceTypes.iPhone5s;

                case DeviceCategories.iPhoneSe:
                    return DeviceTypes.iPhoneSe;

                case DeviceCategories.iPhone6:
                    return DeviceTypes.iPhone6;

                case DeviceCategories.iPhone6Plus:
                    return DeviceTypes.iPhone6Plus;

                case DeviceCategories.iPhone6s:
                    return DeviceTypes.iPhone6s;

                case DeviceCategories.iPhone6sPlus:
                    return DeviceTypes.iPhone6sPlus;

                case DeviceCategories.iPhone7:
                    return DeviceTypes.iPhone7;

                case DeviceCategories.iPhone7Plus:
                    return DeviceTypes.iPhone7Plus;

                case DeviceCategories.iPhone8:
                    return DeviceTypes.iPhone8;

                case DeviceCategories.iPhone8Plus:
                    return DeviceTypes.iPhone8Plus;

                case DeviceCategories.iPhoneX:
                    return DeviceTypes.iPhoneX;

                case DeviceCategories.iPod:
                    return DeviceTypes.iPod;

                case DeviceCategories.iPad:
                    return DeviceTypes.iPad;

                case DeviceCategories.iPadAir:
                    return DeviceTypes.iPadAir;

                case DeviceCategories.iPadmini:
                    return DeviceTypes.iPadmini;

                case DeviceCategories.iPadPro:
                    return DeviceTypes.iPadPro;

                case DeviceCategories.iPadPro9_7:
                    return DeviceTypes.iPadPro9_7;

                case DeviceCategories.iPadPro10_5:
                    return DeviceTypes.iPadPro10_5;

                case DeviceCategories.Desktop:
                    return DeviceTypes.MacDesktop;

                case DeviceCategories.Webcam:
                    return DeviceTypes.Webcam;

                case DeviceCategories.LocalDisplay:
                    return DeviceTypes.LocalDisplay;

                case DeviceCategories.GalaxyS8:
                    return DeviceTypes.GalaxyS8;

                case DeviceCategories.Pixel2XL:
                    return DeviceTypes.Pixel2XL;

                case DeviceCategories.PixelC:
                    return DeviceTypes.PixelC;

                case DeviceCategories.ChromecastAndroid:
                    return DeviceTypes.Pixel;
            }
            return DeviceTypes.Unknown;
        }

        /// <summary>
        /// Maps each type to its category for DeviceCategory, Name and GetAlternateDeviceFrames.
        /// Any type without a case, Unknown included, gives DeviceCategories.Unknown.
        /// </summary>
        public static DeviceCategories GetDeviceCategoryByType(DeviceTypes deviceType)
        {
            switch (deviceType)
            {
                case DeviceTypes.iPhone4s:
                    return DeviceCategories.iPhone4;

                case DeviceTypes.iPhone5:
                    return DeviceCategories.iPhone5;

                case DeviceTypes.iPhone5c:
                    return DeviceCategories.iPhone5c;

                case DeviceTypes.iPhone5s:
                    return DeviceCategories.iPhone5s;

                case DeviceTypes.iPhoneSe:
                    return DeviceCategories.iPhoneSe;

                case DeviceTypes.iPhone6:
                    return DeviceCategories.iPhone6;

                case DeviceTypes.iPhone6Plus:
                    return DeviceCategories.iPhone6Plus;

                case DeviceTypes.iPhone6s:
                    return DeviceCategories.iPhone6s;

                case DeviceTypes.iPhone6sPlus:
                    return DeviceCategories.iPhone6sPlus;

                case DeviceTypes.iPhone7:
                    return DeviceCategories.iPhone7;

                case DeviceTypes.iPhone7Plus:
                    return DeviceCategories.iPhone7Plus;

                case DeviceTypes.iPhone8:
                    return DeviceCategories.iPhone8;

                case DeviceTypes.iPhone8Plus:
                    return DeviceCategories.iPhone8Plus;

                case DeviceTypes.iPhoneX:
                    return DeviceCategories.iPhoneX;

                case DeviceTypes.iPod:
                    return DeviceCategories.iPod;

                case DeviceTypes.iPad:
                    return DeviceCategories.iPad;

                case DeviceTypes.iPadAir:
                    return DeviceCategories.iPadAir;

                case DeviceTypes.iPadmini:
                    return DeviceCategories.iPadmini;

                case DeviceTypes.iPadPro:
                    return DeviceCategories.iPadPro;

                case DeviceTypes.iPadPro9_7:
                    return DeviceCategories.iPadPro9_7;

                case DeviceTypes.iPadPro10_5:
                    return DeviceCategories.iPadPro10_5;

                case DeviceTypes.MacDesktop:
                case DeviceTypes.PCDesktop:
                    return DeviceCategories.Desktop;

                case DeviceTypes.Webcam:
                    return DeviceCategories.Webcam;

                case DeviceTypes.LocalDisplay:
                    return DeviceCategories.LocalDisplay;

                // These five types share ChromecastAndroid, so they are offered as alternates of
                // one another by cast ratio. GalaxyS8, Pixel2XL and PixelC get their own
                // categories below and stay outside that group.
                case DeviceTypes.GalaxyPhone:
                case DeviceTypes.GalaxyTab:
                case DeviceTypes.NexusPhone:
                case DeviceTypes.Pixel:
                case DeviceTypes.Pixel2:
                    return DeviceCategories.ChromecastAndroid;

                case DeviceTypes.GalaxyS8:
                    return DeviceCategories.GalaxyS8;

                case DeviceTypes.Pixel2XL:
                    return DeviceCategories.Pixel2XL;

                case DeviceTypes.PixelC:
                    return DeviceCategories.PixelC;
            }
            return DeviceCategories.Unknown;
        }

        /// <summary>
        /// Spells out the five two-word colors with a space and falls back to the enum name for the
        /// rest, so Gold gives "Gold" and Unknown gives "Unknown". The spaced forms, lower-cased,
        /// are the color words GetDeviceFrameFromString accepts.
        /// </summary>
        public static string GetDeviceColorName(DeviceColors deviceColor)
        {
            DeviceColors deviceColors = deviceColor;
            switch (deviceColors)
            {
                case DeviceColors.JetBlack:
                    return "Jet Black";

                case DeviceColors.RoseGold:
                    return "Rose Gold";

                case DeviceColors.SpaceGray:
                    return "Space Gray";

                case DeviceColors.OrchidGray:
                    return "Orchid Gray";

                case DeviceColors.RosePink:
                    return "Rose Pink";
            }
            return deviceColor.ToString();
        }

        /// <summary>
        /// Uses the Unknown ratio, so it matches only frames built without a cast ratio.
        /// </summary>
        public static DeviceFrame GetDeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor)
        {
            return GetDeviceFrame(deviceType, deviceColor, CastDeviceRatio.RFCastDeviceRatioUnknown);
        }

        /// <summary>
        /// Requires an exact match on all three values and returns the first in catalog order, or
        /// null. The filter is a deferred query, so Any and First each evaluate it against the
        /// catalog.
        /// </summary>
        public static DeviceFrame GetDeviceFrame(DeviceTypes deviceType, DeviceColors deviceColor, CastDeviceRatio castDeviceRatio)
        {
            IEnumerable<DeviceFrame> result = AllDeviceFrames.Where(frm => (((frm.DeviceType == deviceType) && (frm.DeviceColor == deviceColor)) && (frm.CastRatio == castDeviceRatio)));

            if ((result != null) && result.Any())
            {
                return result.First();
            }

            return null;
        }

        /// <summary>
        /// Parses text of the form "type: color", for example "iPhone 7 Plus: Rose Gold", which
        /// splits into "iphone 7 plus" and "rose gold" and resolves to the iPhone7Plus RoseGold
        /// frame with the Unknown ratio. Galaxy and Nexus names may carry a ratio, as in "Galaxy
        /// Phone 16:9: Black". Unrecognized words leave Unknown values, and the lookup then returns
        /// null.
        /// </summary>
        public static DeviceFrame GetDeviceFrameFromString(string deviceFrameAndColor)
        {
            DeviceTypes deviceType = DeviceTypes.Unknown;
            DeviceColors deviceColor = DeviceColors.Unknown;
            CastDeviceRatio ratio = CastDeviceRatio.RFCastDeviceRatioUnknown;

            // A null or empty string, or exactly "No Frame", skips parsing. Type, color and ratio
            // stay Unknown, and the final lookup returns null.
            if (!string.IsNullOrEmpty(deviceFrameAndColor) && (deviceFrameAndColor.Equals("No Frame") == false))
            {
                string[] parts = deviceFrameAndColor.Split(':');
                string typeName = parts[0];
                // With three or more parts, the type name rejoins the first two so a ratio colon
                // survives. "Galaxy Phone 16:9: Black" splits into "Galaxy Phone 16", "9" and "
                // Black", and this gives "Galaxy Phone 16:9". With no colon at all, the single
                // part serves as both type and color, so "iPhone 7" finds no color and returns
                // null.
                if (parts.Count() > 2)
                {
                    typeName += ":" + parts[1];
                }
                // Labels are exact comparisons of the trimmed, lower-cased text, so the order of
                // "iphone 5" and "iphone 5s" has no effect. A name without a matching label leaves
                // the type Unknown.
                switch (typeName.TrimEnd().ToLower())
                {
                    case "iphone 4s":
                        {
                            deviceType = DeviceTypes.iPhone4s;
                            break;
                        }
                    case "iphone 5c":
                        {
                            deviceType = DeviceTypes.iPhone5c;
                            break;
                        }
                    case "iphone 5s":
                        {
                            deviceType = DeviceTypes.iPhone5s;
                            break;
                        }
                    case "iphone 5":
                        {
                            deviceType = DeviceTypes.iPhone5;
                            break;
                        }
                    case "iphone se":
                        {
                            deviceType = DeviceTypes.iPhoneSe;
                            break;
                        }
                    case "iphone 6s plus":
                        {
                            deviceType = DeviceTypes.iPhone6sPlus;
                            break;
                        }
                    case "iphone 6s":
                        {
                            deviceType = DeviceTypes.iPhone6s;
                            break;
                        }
                    case "iphone 6 plus":
                        {
                            deviceType = DeviceTypes.iPhone6Plus;
                            break;
                        }
                    case "iphone 6":
                        {
                            deviceType = DeviceTypes.iPhone6;
                            break;
                        }
                    case "iphone 7 plus":
                        {
                            deviceType = DeviceTypes.iPhone7Plus;
                            break;
                        }
                    case "iphone 7":
                        {
                            deviceType = DeviceTypes.iPhone7;
                            break;
                        }
                    case "iphone 8 plus":
                        {
                            deviceType = DeviceTypes.iPhone8Plus;
                            break;
                        }
                    case "iphone 8":
                        {
                            deviceType = DeviceTypes.iPhone8;
                            break;
                        }
                    case "iphone x":
                        {
                            deviceType = DeviceTypes.iPhoneX;
                            break;
                        }
                    case "ipad air":
                        {
                            deviceType = DeviceTypes.iPadAir;
                            break;
                        }
                    case "ipad mini":
                        {
                            deviceType = DeviceTypes.iPadmini;
                            break;
                        }
                    case "ipad pro":
                        {
                            deviceType = DeviceTypes.iPadPro;
                            break;
                        }
                    case "ipad pro 9.7":
                        {
                            deviceType = DeviceTypes.iPadPro9_7;
                            break;
                        }
                    case "ipad pro 10.5":
                        {
                            deviceType = DeviceTypes.iPadPro10_5;
                            break;
                        }
                    case "ipad":
                        {
                            deviceType = DeviceTypes.iPad;
                            break;
                        }
                    case "ipod":
                        {
                            deviceType = DeviceTypes.iPod;
                            break;
                        }
                    case "galaxy phone 16:9":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    case "galaxy phone 16:10":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_10;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    case "galaxy phone 5:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio5_3;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    case "galaxy phone 4:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio4_3;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    case "galaxy phone 3:2":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio3_2;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    // Galaxy phone, Galaxy tablet and Nexus names without a ratio suffix default
                    // to 16:9, which has a catalog entry for each of these types.
                    case "galaxy phone":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.GalaxyPhone;
                            break;
                        }
                    case "galaxy tab 16:9":
                    case "galaxy tablet 16:9":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "galaxy tab 16:10":
                    case "galaxy tablet 16:10":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_10;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "galaxy tab 5:3":
                    case "galaxy tablet 5:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio5_3;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "galaxy tab 4:3":
                    case "galaxy tablet 4:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio4_3;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "galaxy tab 3:2":
                    case "galaxy tablet 3:2":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio3_2;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "galaxy tab":
                    case "galaxy tablet":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.GalaxyTab;
                            break;
                        }
                    case "nexus 16:9":
                    case "nexus phone 16:9":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    case "nexus 16:10":
                    case "nexus phone 16:10":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_10;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    case "nexus 5:3":
                    case "nexus phone 5:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio5_3;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    case "nexus 4:3":
                    case "nexus phone 4:3":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio4_3;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    case "nexus 3:2":
                    case "nexus phone 3:2":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio3_2;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    case "nexus":
                    case "nexus phone":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.NexusPhone;
                            break;
                        }
                    // Names for the other Android types set the same ratio that their catalog
                    // entries carry, so the final exact-match lookup can succeed. Plain "pixel"
                    // has no label and leaves the type Unknown.
                    case "galaxy s8":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio18_5_9;
                            deviceType = DeviceTypes.GalaxyS8;
                            break;
                        }
                    case "pixel 16:9":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.Pixel;
                            break;
                        }
                    case "pixel c":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio64_45;
                            deviceType = DeviceTypes.PixelC;
                            break;
                        }
                    case "pixel 2 16:9":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio16_9;
                            deviceType = DeviceTypes.Pixel2;
                            break;
                        }
                    case "pixel 2xl":
                        {
                            ratio = CastDeviceRatio.RFCastDeviceRatio18_9;
                            deviceType = DeviceTypes.Pixel2XL;
                            break;
                        }
                }
                // The color comes from the text after the last colon. Only leading spaces are
                // trimmed, so trailing spaces prevent a match.
                switch (deviceFrameAndColor.Split(':').Last().TrimStart().ToLower())
                {
                    case "black":
                        {
                            deviceColor = DeviceColors.Black;
                            break;
                        }
                    case "blue":
                        {
                            deviceColor = DeviceColors.Blue;
                            break;
                        }
                    // "coral" and "pink" both map to Pink, the color the catalog uses for the
                    // coral iPhone5c and the pink iPod entries.
                    case "coral":
                        {
                            deviceColor = DeviceColors.Pink;
                            break;
                        }
                    case "gold":
                        {
                            deviceColor = DeviceColors.Gold;
                            break;
                        }
                    case "green":
                        {
                            deviceColor = DeviceColors.Green;
                            break;
                        }
                    case "jet black":
                        {
                            deviceColor = DeviceColors.JetBlack;
                            break;
                        }
                    case "pink":
                        {
                            deviceColor = DeviceColors.Pink;
                            break;
                        }
                    case "red":
                        {
                            deviceColor = DeviceColors.Red;
                            break;
                        }
                    case "rose gold":
                        {
                            deviceColor = DeviceColors.RoseGold;
                            break;
                        }
                    case "silver":
                        {
                            deviceColor = DeviceColors.Silver;
                            break;
                        }
                    // Both spellings give SpaceGray.
                    case "space gray":
                        {
                            deviceColor = DeviceColors.SpaceGray;
                            break;
                        }
                    case "space grey":
                        {
                            deviceColor = DeviceColors.SpaceGray;
                            break;
                        }
                    case "white":
                        {
                            deviceColor = DeviceColors.White;
                            break;
                        }
                    case "yellow":
                        {
                            deviceColor = DeviceColors.Yellow;
                            break;
                        }
                    case "orchid gray":
                        {
                            deviceColor = DeviceColors.OrchidGray;
                            break;
                        }
                    case "rose pink":
                        {
                            deviceColor = DeviceColors.RosePink;
                            break;
                        }
                }
            }
            // Also runs for a skipped or unparsed string, where all three values are Unknown. No
            // catalog entry matches that, so the result is null.
            return GetDeviceFrame(deviceType, deviceColor, ratio);
        }

        /// <summary>
        /// Defaults to display names, so both iPadPro9_7 and iPadPro10_5 read "iPad Pro".
        /// </summary>
        public static string GetDeviceTypeName(DeviceTypes deviceType)
        {
            return GetDeviceTypeName(deviceType, true);
        }

        /// <summary>
        /// With returnDisplayName false, the two iPad Pro sizes keep their size suffix. The strings
        /// "iPad Pro 9.7" and "iPad Pro 10.5" are also labels in GetDeviceFrameFromString, while
        /// the display name "iPad Pro" would parse back as plain iPadPro.
        /// </summary>
        public static string GetDeviceTypeName(DeviceTypes deviceType, bool returnDisplayName)
        {
            switch (deviceType)
            {
                case DeviceTypes.iPhone4s:
                    return "iPhone 4s";

                case DeviceTypes.iPhone5:
                    return "iPhone 5";

                case DeviceTypes.iPhone5c:
                    return "iPhone 5c";

                case DeviceTypes.iPhone5s:
                    return "iPhone 5s";

                case DeviceTypes.iPhoneSe:
                    return "iPhone SE";

                case DeviceTypes.iPhone6:
                    return "iPhone 6";

                case DeviceTypes.iPhone6Plus:
                    return "iPhone 6 Plus";

                case DeviceTypes.iPhone6s:
                    return "iPhone 6s";

                case DeviceTypes.iPhone6sPlus:
                    return "iPhone 6s Plus";

                case DeviceTypes.iPhone7:
                    return "iPhone 7";

                case DeviceTypes.iPhone7Plus:
                    return "iPhone 7 Plus";

                case DeviceTypes.iPhone8:
                    return "iPhone 8";

                case DeviceTypes.iPhone8Plus:
                    return "iPhone 8 Plus";

                case DeviceTypes.iPhoneX:
                    return "iPhone X";

                case DeviceTypes.iPod:
                    return "iPod Touch";

                case DeviceTypes.iPad:
                    return "iPad";

                case DeviceTypes.iPadAir:
                    return "iPad Air";

                case DeviceTypes.iPadmini:
                    return "iPad mini";

                case DeviceTypes.iPadPro:
                    return "iPad Pro";

                // The flag only affects the two sized iPad Pro types; every other case returns the
                // same text either way.
                case DeviceTypes.iPadPro9_7:
                    if (!returnDisplayName)
                    {
                        return "iPad Pro 9.7";
                    }
                    return "iPad Pro";

                case DeviceTypes.iPadPro10_5:
                    if (!returnDisplayName)
                    {
                        return "iPad Pro 10.5";
                    }
                    return "iPad Pro";

                // Three types share "Desktop", so the name alone cannot tell them apart.
                case DeviceTypes.MacDesktop:
                case DeviceTypes.PCDesktop:
                case DeviceTypes.LocalDisplay:
                    return "Desktop";

                case DeviceTypes.Webcam:
                    return "Webcam";

                case DeviceTypes.NexusPhone:
                    return "Nexus Phone";

                case DeviceTypes.GalaxyPhone:
                    return "Galaxy Phone";

                case DeviceTypes.GalaxyTab:
                    return "Galaxy Tablet";

                case DeviceTypes.GalaxyS8:
                    return "Galaxy S8";

                case DeviceTypes.Pixel:
                    return "Pixel";

                case DeviceTypes.Pixel2:
                    return "Pixel 2";

                case DeviceTypes.Pixel2XL:
                    return "Pixel 2XL";

                case DeviceTypes.PixelC:
                    return "Pixel C";
            }
            // Unknown and any value without a case return null, which Name then joins as empty
            // text.
            return null;
        }

        public override string ToString()
        {
            string str = Name;
            if (string.IsNullOrEmpty(str))
            {
                str = "[null]";
            }

            string retval = "Name: " + Name;
            if (CastRatio != CastDeviceRatio.RFCastDeviceRatioUnknown)
            {
                retval += ", CastRatio: " + CastRatio.ToString();
            }
            retval += ", InsetMargins: " + InsetMargins.ToString();

            return retval;
        }

    }
}
