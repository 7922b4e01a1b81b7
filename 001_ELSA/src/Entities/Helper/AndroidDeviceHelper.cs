/*
 * Holds shared layout constants for Xamarin.Forms views: font sizes, paddings, row heights, icon
 * sizes, widths and spacings, each in a phone and a tablet variant. Callers pick the member with
 * the matching suffix, since nothing here chooses between phone and tablet. All members are public
 * static fields that are not readonly, so any code can reassign them and every later reader sees
 * the new value.
 */
namespace ELSA.Entities.Helper
{
    using Xamarin.Forms;

    internal static class AndroidDeviceHelper
    {
        /// <summary>
        /// These sizes come from Device.GetNamedSize when the static fields are initialized, once
        /// before the class is first used, so each field keeps the value returned at that moment.
        /// </summary>
        public static double PhoneFontLabelMicro = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        public static double PhoneFontLabelSmall = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public static double PhoneFontLabelMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        public static double PhoneFontLabelLarge = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        /// <summary>
        /// A Font value rather than a double: the small system font here, the medium one for the
        /// tablet header.
        /// </summary>
        public static Font PhoneFontListHeader = Font.SystemFontOfSize(NamedSize.Small);
        /// <summary>
        /// A fixed 14 for phone; its tablet pair TabletFontFourteen is 18, so the number in the
        /// name is the phone size.
        /// </summary>
        public static double PhoneFontFourteen = 14;

        /// <summary>
        /// Tablet label sizes use the same NamedSize lookups as the phone ones, so on a given
        /// device each equals its phone counterpart; there is no tablet Micro size.
        /// </summary>
        public static double TabletFontLabelSmall = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public static double TabletFontLabelMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        public static double TabletFontLabelLarge = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        public static Font TabletFontListHeader = Font.SystemFontOfSize(NamedSize.Medium);
        public static double TabletFontFourteen = 18;

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this is 5 on the left and 0 elsewhere; a
        /// single argument, as in SixteenAllPhonePadding, applies to all four sides.
        /// </summary>
        public static Thickness FiveLeftPhonePadding = new Thickness(5, 0, 0, 0);
        public static Thickness FourBottomPhonePadding = new Thickness(0, 0, 0, 4);
        public static Thickness TenLeftPhonePadding = new Thickness(10, 0, 0, 0);
        public static Thickness FourteenLeftTenRightPhonePadding = new Thickness(14, 0, 10, 0);
        public static Thickness FifteenLeftPhonePadding = new Thickness(15, 0, 0, 0);
        public static Thickness SixteenAllPhonePadding = new Thickness(16);
        public static Thickness SixteenLeftPhonePadding = new Thickness(16, 0, 0, 0);
        public static Thickness SixteenAllRightTenPhonePadding = new Thickness(16, 16, 10, 16);
        public static Thickness ZeroPhonePadding = new Thickness(0, 0, 0, 0);
        public static Thickness TwentyLeftPhonePadding = new Thickness(20, 0, 0, 0);
        public static Thickness TwentyRightPhonePadding = new Thickness(0, 0, 20, 0);
        public static Thickness TwentyLeftTenRightPhonePadding = new Thickness(20, 0, 10, 0);
        public static Thickness ThirtyFourLeftPhonePadding = new Thickness(34, 0, 0, 0);
        public static Thickness ThirtysixLeftPhonePadding = new Thickness(36, 0, 0, 0);
        public static Thickness TwentyLeftRightPhonePadding = new Thickness(20, 0, 20, 0);
        public static Thickness TwentyLeftFourBottomPhonePadding = new Thickness(20, 0, 0, 4);
        public static Thickness TwentyLeftRightFourBottomPhonePadding = new Thickness(20, 0, 20, 4);

        /// <summary>
        /// The numbers in these names describe the phone value: FiveLeftTabletPadding is 15 on the
        /// left and SixteenAllTabletPadding is 32 on every side, while TwentyRightTabletPadding and
        /// the TwentyLeft ones from TwentyLeftTenRight on equal their phone values.
        /// </summary>
        public static Thickness FiveLeftTabletPadding = new Thickness(15, 0, 0, 0);
        public static Thickness FourBottomTabletPadding = new Thickness(0, 0, 0, 8);
        public static Thickness TenLeftTabletPadding = new Thickness(26, 0, 0, 0);
        public static Thickness FourteenLeftTenRightTabletPadding = new Thickness(28, 0, 20, 0);
        public static Thickness FifteenLeftTabletPadding = new Thickness(30, 0, 0, 0);
        public static Thickness SixteenAllTabletPadding = new Thickness(32);
        public static Thickness SixteenLeftTabletPadding = new Thickness(32, 0, 0, 0);
        public static Thickness SixteenAllRightTenTabletPadding = new Thickness(32, 32, 20, 32);
        public static Thickness ZeroTabletPadding = new Thickness(0, 0, 0, 0);
        public static Thickness TwentyLeftTabletPadding = new Thickness(40, 0, 0, 0);
        public static Thickness TwentyRightTabletPadding = new Thickness(0, 0, 20, 0);
        public static Thickness TwentyLeftTenRightTabletPadding = new Thickness(20, 0, 10, 0);
        public static Thickness ThirtyFourLeftTabletPadding = new Thickness(68, 0, 0, 0);
        public static Thickness ThirtysixLeftTabletPadding = new Thickness(72, 0, 0, 0);
        public static Thickness TwentyLeftRightTabletPadding = new Thickness(20, 0, 20, 0);
        public static Thickness TwentyLeftFourBottomTabletPadding = new Thickness(20, 0, 0, 4);
        public static Thickness TwentyLeftRightFourBottomTabletPadding = new Thickness(20, 0, 20, 4);

        /// <summary>
        /// Row heights are ints, unlike the double widths and sizes below; the number in each name
        /// is the phone height.
        /// </summary>
        public static int TwentyTwoRowHeightPhone = 22;
        public static int ThirtyRowHeightPhone = 30;
        public static int ThirtyTwoRowHeightPhone = 32;
        public static int ThirtyFourRowHeightPhone = 34;
        public static int ThirtySixRowHeightPhone = 36;
        public static int FourtyRowHeightPhone = 40;
        public static int FourtyFourRowHeightPhone = 44;
        public static int FiftyRowHeightPhone = 50;
        public static int SeventyRowHeightPhone = 70;

        /// <summary>
        /// All but one tablet height is larger, e.g. FiftyRowHeightTablet is 80 against 50;
        /// ThirtySixRowHeightTablet stays 36, and ThirtyRowHeightTablet (40) is lower than
        /// ThirtyTwoRowHeightTablet (52).
        /// </summary>
        public static int TwentyTwoRowHeightTablet = 44;
        public static int ThirtyRowHeightTablet = 40;
        public static int ThirtyTwoRowHeightTablet = 52;
        public static int ThirtyFourRowHeightTablet = 54;
        public static int ThirtySixRowHeightTablet = 36;
        public static int FourtyRowHeightTablet = 60;
        public static int FourtyFourRowHeightTablet = 64;
        public static int FiftyRowHeightTablet = 80;
        public static int SeventyRowHeightTablet = 100;

        /// <summary>
        /// Tablet icon sizes are 20 and 30 for the phone's 10 and 20.
        /// </summary>
        public static double TenIconSizePhone = 10;
        public static double TwentyIconSizePhone = 20;
        public static double TenIconSizeTablet = 20;
        public static double TwentyIconSizeTablet = 30;

        /// <summary>
        /// TwoHundretTwentyWidthPhone has no tablet pair, and FiftyWidthTablet has no phone pair.
        /// </summary>
        public static double FifteenWidthPhone = 15;
        public static double SixtyWidthPhone = 60;
        public static double SeventyWidthPhone = 70;
        public static double HundretWidthPhone = 100;
        public static double HundretFiftyWidthPhone = 150;
        public static double TwohundretWidthPhone = 200;
        public static double TwoHundretTwentyWidthPhone = 220;
        public static double TwoHundretFourtyWidthPhone = 240;
        public static double TwohundretEightyWidthPhone = 280;
        public static double ThreehundretWidthPhone = 300;
        public static double ThreehundretFourtyWidthPhone = 340;
        public static double FivehundretWidthPhone = 500;
        public static double FiftyFourHeightPhone = 54;

        /// <summary>
        /// Tablet widths are twice the phone value except HundretFiftyWidthTablet and
        /// ThreehundretWidthTablet, which match the phone, and FiftyFourHeightTablet, which is 80.
        /// </summary>
        public static double FifteenWidthTablet = 30;
        public static double FiftyWidthTablet = 50;
        public static double SixtyWidthTablet = 120;
        public static double SeventyWidthTablet = 140;
        public static double HundretWidthTablet = 200;
        public static double HundretFiftyWidthTablet = 150;
        public static double TwohundretWidthTablet = 400;
        public static double TwoHundretFourtyWidthTablet = 480;
        public static double TwohundretEightyWidthTablet = 560;
        public static double ThreehundretWidthTablet = 300;
        public static double ThreehundretFourtyWidthTablet = 680;
        public static double FivehundretWidthTablet = 1000;
        public static double FiftyFourHeightTablet = 80;

        /// <summary>
        /// Tablet spacings are 8 and 28, twice the phone's 4 and 14.
        /// </summary>
        public static double FourSpacingPhone = 4;
        public static double FourteenSpacingPhone = 14;
        public static double FourSpacingTablet = 8;
        public static double FourteenSpacingTablet = 28;
    }
}
