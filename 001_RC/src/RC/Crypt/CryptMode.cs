namespace RC.Crypt
{
    /// <summary>Direction of a CryptStream: Crypt writes to the base stream, Decrypt reads from it.</summary>
    public enum CryptMode
    {
        Crypt,
        Decrypt
    }
}
