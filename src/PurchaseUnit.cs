/*
 * Bundles the outcome of one Unity IAP purchase: the product, its state, an error code and a
 * failure reason, which defaults to Unknown.
 */
using UnityEngine;


using UnityEngine.Purchasing;

public struct PurchaseUnit
{
    public Product product;
    public PurchaseState purchaseState;
    public PurchaseErrorCode errorCode;
    public PurchaseFailureReason failureReason;

    public PurchaseUnit(Product _product, PurchaseState _purchaseState, PurchaseErrorCode _errorCode, PurchaseFailureReason _failureReason = PurchaseFailureReason.Unknown)
    {
        product = _product;
        purchaseState = _purchaseState;
        errorCode = _errorCode;
        failureReason = _failureReason;
    }
}
