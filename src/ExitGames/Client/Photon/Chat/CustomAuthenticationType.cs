/*
 * Byte-backed chat provider codes: Custom 0, Steam 1, Facebook 2, None 255.
 */
#pragma warning disable 1591


namespace ExitGames.Client.Photon.Chat
{
    public enum CustomAuthenticationType : byte
    {
        Custom = 0,

        Steam = 1,

        Facebook = 2,

        None = 255
    }
}
