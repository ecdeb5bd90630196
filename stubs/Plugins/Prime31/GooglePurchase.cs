// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo: a purchase and a store listing, as the billing events hand them.
namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public string orderId;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;
    }
}
