/*
 * Returns its linked coin to the CoinPool whenever RecycleCoin is called.
 */
using UnityEngine;

public class CoinAnimationEvent : MonoBehaviour
{
    [SerializeField] private Coin coin;

    public void RecycleCoin()
    {
        MonoSingleton<CoinPool>.Instance.Recycle(coin);
    }
}
