/// <summary>
/// Two encryption modes: PayloadEncryption is 0 and DatagramEncryption is 10.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption,
    
    DatagramEncryption = 10
}
