namespace DorteNia
{
    /// <summary>Lingua dell'interfaccia.</summary>
    internal enum Lng { It, En, De, Es, Zh, Hr, Sl }
}
