/// <summary>
/// OK is 0; the failure codes run from 2000 to 2004.
/// </summary>
public enum PurchaseErrorCode
{
    OK = 0,
    FAILED = 2000,
    UNRECOGNIZED_PRODUCT = 2001,
    NOT_AVAIABLE = 2002,
    NOT_INIT = 2003,
    INVALID_RECEIPT = 2004
};
