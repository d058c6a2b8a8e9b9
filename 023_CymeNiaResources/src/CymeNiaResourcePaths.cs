/*
 * Gives callers fixed pack URIs for images stored as resources in the CymeNia.Resources assembly.
 * Callers either pass one of the strings to anything that takes a URI source, or use one of the
 * two ready-made Uri objects directly.
 */
using System;

namespace CymeNia.Resources
{
    /// <summary>
    /// Pack URIs address images compiled as Resource items into the CymeNia.Resources assembly.
    /// The size suffix in each file name gives the image's pixel dimensions.
    /// </summary>
    public static class CymeNiaResourcePaths
    {
        /// <summary>
        /// The black and white variants of the window buttons share one 76x76 size, so swapping
        /// between them needs no layout change.
        /// </summary>
        public const string MinimizeBlackImage = "pack://application:,,,/CymeNia.Resources;component/Images/AppbarWindowMinimizeBlack_76x76.png";
        public const string MaximizeBlackImage = "pack://application:,,,/CymeNia.Resources;component/Images/AppbarWindowMaximizeBlack_76x76.png";

        public const string MinimizeWhiteImage = "pack://application:,,,/CymeNia.Resources;component/Images/AppbarWindowMinimizeWhite_76x76.png";
        public const string MaximizeWhiteImage = "pack://application:,,,/CymeNia.Resources;component/Images/AppbarWindowMaximizeWhite_76x76.png";

        /// <summary>
        /// Every device image below is 96 pixels tall, with widths ranging from 80 for the web
        /// camera to 184 for the ID card scanner.
        /// </summary>
        public const string SignaturePadImage = "pack://application:,,,/CymeNia.Resources;component/Images/SignaturePad_131x96.png";
        public const string FingerprintReaderImage = "pack://application:,,,/CymeNia.Resources;component/Images/FingerprintReader_131x96.png";
        public const string BarcodeScannerImage = "pack://application:,,,/CymeNia.Resources;component/Images/BarcodeScanner_131x96.png";
        public const string LabelPrinterImage = "pack://application:,,,/CymeNia.Resources;component/Images/LabelPrinter_131x96.png";
        public const string WebCameraImage = "pack://application:,,,/CymeNia.Resources;component/Images/WebCamera_80x96.png";
        public const string ReceiptPrinterImage = "pack://application:,,,/CymeNia.Resources;component/Images/ReceiptPrinter_96x96.png";
        /// <summary>
        /// Points at the same receipt printer file as the line above, so both names show the same
        /// image.
        /// </summary>
        public const string PrinterImage = "pack://application:,,,/CymeNia.Resources;component/Images/ReceiptPrinter_96x96.png";
        public const string IdCardScannerImage = "pack://application:,,,/CymeNia.Resources;component/Images/IdCardScanner_184x96.png";

        /// <summary>
        /// The const strings above are copied into calling assemblies at compile time, while these
        /// Uri fields are built at run time on first use of the class. A malformed string here
        /// would make the class's static initialization fail.
        /// </summary>
        public static readonly Uri CymeNiaLogoImageUri = new Uri("pack://application:,,,/CymeNia.Resources;component/Images/CymeNiaLogo_190x34.png");
        public static readonly Uri YellowTriangleWarningImageUri = new Uri("pack://application:,,,/CymeNia.Resources;component/Images/YellowTriangleWarning_20x18.png");
    }
}
