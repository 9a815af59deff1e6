/// <summary>
/// Priority levels for CResourcePool.recoverObject; Original (1) is the one every caller passes.
/// </summary>
public static class CRecyleType
{
    public const int Original = 1;
}
