// Stand-in for Neodynamic.SDK.Printing: its enums, plain so BinaryFormatter can store them.
// Written from the program's callers; not the vendor's code.

namespace Neodynamic.SDK.Printing
{
    public enum CommunicationType
    {
        MsPrinterDriver,
        Network
    }

    public enum ProgrammingLanguage
    {
        EPL,
        ZPL,
        TSPL
    }

    public enum PrintOrientation
    {
        Portrait,
        Landscape
    }

    public enum UnitType
    {
        Inch,
        Mm,
        Cm,
        Point,
        Pica,
        Dot
    }

    /// <summary>
    /// Six symbologies only; the SDK's enum lists many more, such as EAN-13, PDF417 and Data
    /// Matrix.
    /// </summary>
    public enum BarcodeSymbology
    {
        Code128,
        Code128Subset,
        Code39,
        Gs1128,
        UPCA,
        QRCode
    }

    public enum Code128
    {
        Auto,
        A,
        B,
        C
    }

    public enum QRCodeVersion
    {
        Auto
    }

    public enum QRCodeErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }

    public enum QRCodeEncoding
    {
        Auto
    }

    public enum BarcodeAlignment
    {
        BelowCenter,
        AboveCenter
    }

    public enum DitherMethod
    {
        None,
        Burkes
    }

    public enum ImageFormat
    {
        Tiff
    }
}
