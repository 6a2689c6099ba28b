/// <summary>
/// Callback that receives an integer's old value first, then its new value.
/// </summary>
public delegate void OnDataIntChangedDelegate(int oldval, int newval);
