using System;

/// <summary>
/// Element of BaseViewData.matData. No code reads or writes its members, so it holds none.
/// </summary>
[Serializable]
public class ViewObjectMatData
{
}
