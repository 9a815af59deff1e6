/// <summary>
/// Priority levels for CResourcePool.recoverObject; Original is the level 1 that every other
/// caller passes.
/// </summary>
public static class CRecyleType
{
    public const int Original = 1;
}
