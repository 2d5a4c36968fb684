/*
 * Scene-wide coin pool. Awake builds a PoolBase of coinPrefab under coinsParent, and SpawnCoin and
 * Recycle forward to that pool, so neither can be used before Awake has run.
 */
using System;
using UnityEngine;

public class CoinPool : MonoSingleton<CoinPool>
{
    public Coin coinPrefab;
    public Transform coinsParent;
    PoolBase<Coin> _pool;

    protected override void Awake()
    {
        base.Awake();
        _pool = new PoolBase<Coin>(coinPrefab, 100, 700, coinsParent);
    }

    public void SpawnCoin(Vector3 position, Action<Coin> callback = null)
    {
        _pool.GetObject(position, callback);
    }

    public void Recycle(Coin coin)
    {
        _pool.ReleaseObject(coin);
    }
}
