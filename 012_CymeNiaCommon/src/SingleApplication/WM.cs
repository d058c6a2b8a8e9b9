namespace CymeNia.Common.SingleApplication
{
    /// <summary>
    /// Window messages, the first parameter of NativeMethods.MessageHandler.
    /// </summary>
    internal enum WM
    {
        NULL = 0x0000,
        CLOSE = 0x0010,
        QUIT = 0x0012,
        SYSCOMMAND = 0x0112,
        COPYDATA = 0x004A
    }
}
