/*
 * Two soft currency kinds with explicit values 0 and 1, stable under reordering.
 */
namespace Our {
    public enum SoftCurrencyType {
        Coins = 0,
        Resources = 1
    }
}
