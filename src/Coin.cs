/*
 * Collectible coin taken from a pool. OnSpawn tosses it upward and locks interaction for one
 * second; after that, moving the cursor within collectDistance or waiting ten seconds collects it.
 * Collecting freezes the body, adds coinNums to the GameManager and fires the getCoin animation
 * trigger. OnRecycle restores physics and removes the coin from the garden's coin list. The _isGot
 * flag gates all of this, so Update collects a coin at most once per spawn.
 */
using TMPro;
using UnityEngine;

public class Coin : MonoBehaviour, IReusableObject
{
    [SerializeField] private float collectDistance;
    private static WaitForSeconds coinDelayWait = new WaitForSeconds(1f);
    private static readonly int GetCoin = Animator.StringToHash("getCoin");
    public int coinNums;
    public Sprite normalSpore;
    public Sprite pearlSpore;
    [SerializeField] public SpriteRenderer _coinSpriteRenderer;
    [SerializeField] private Animator _coinAnimator;
    private Rigidbody2D _rb2d;
    private bool _isGot;
    private float _automaticCollectTimer;
    public TextMeshPro moneyText;

    private void Awake()
    {
        _rb2d = GetComponent<Rigidbody2D>();
    }

    //初始化普通硬币
    public void InitNormalCoin()
    {
        _coinSpriteRenderer.sprite = normalSpore;
        coinNums = 1;
        moneyText.text = "+1";
        moneyText.enabled = false;
    }

    //初始化冷孢子硬币
    public void InitColdCoin()
    {
        _coinSpriteRenderer.sprite = pearlSpore;
        // A pearl coin is worth ten times a normal coin.
        coinNums = 10;
        moneyText.text = "+10";
        moneyText.enabled = false;
    }

    private void Update()
    {
        if (_isGot)
        {
            return;
        }

        _automaticCollectTimer += Time.deltaTime;

        // The timer only advances while the coin can be collected, so the ten seconds count from
        // the end of the one-second spawn lock.
        if (_automaticCollectTimer >= 10f)
        {
            OnPickCoins();
            return;
        }

        Vector3 screenPos = Input.mousePosition;
        // ScreenToWorldPoint needs a depth, so the cursor is placed 10 units in front of the
        // camera; only x and y matter in the 2D distance check.
        screenPos.z = 10f;
        float distance = Vector2.Distance(transform.position,
            MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(screenPos));

        if (distance <= collectDistance)
        {
            OnPickCoins();
        }
    }

    //使用鼠标收集硬币
    public void OnPickCoins(bool isAutoPick = false)
    {
        AddCoins();
        // Setting the flag right away stops Update from collecting the same coin again on later
        // frames.
        _isGot = true;

        //如果不是自动收集，播放音效
        if (!isAutoPick)
        {
            MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("getCoin");
        }
    }

    //添加硬币并且执行硬币动画
    private void AddCoins()
    {
        FreezeInstantly();
        MonoSingleton<GameManager>.Instance.AddCoin(coinNums);
        _coinAnimator.SetTrigger(GetCoin);

        moneyText.enabled = true;
    }

    public void OnSpawn()
    {
        // The coin starts marked as collected so it cannot be picked up while it flies out;
        // CoinDelayInteract clears the flag after one second.
        _isGot = true;
        StartCoroutine(CoinDelayInteract());
        _rb2d.AddForce(GenerateRandomUpwardDirection() * Random.Range(3f, 6f), ForceMode2D.Impulse);
        _coinSpriteRenderer.color = MonoSingleton<Garden>.Instance.gardenMaskColor;
        MonoSingleton<Garden>.Instance.currentCoins.Add(this);
    }

    public void OnRecycle()
    {
        UnFreezeInstantly();
        _automaticCollectTimer = 0;
        moneyText.enabled = false;
        MonoSingleton<Garden>.Instance.currentCoins.Remove(this);
    }

    //延迟交互硬币
    private System.Collections.IEnumerator CoinDelayInteract()
    {
        yield return coinDelayWait;
        _isGot = false;
    }

    //计算出上方的随机弧度
    private Vector2 GenerateRandomUpwardDirection()
    {
        // 基准方向：正上方
        Vector2 baseDirection = Vector2.up;

        // 随机偏转角度（范围可根据需求调整）
        float maxDeviation = 30f; // 最大偏转角度（左右各30度）
        // Example: an angle of 30 rotates up by 30 degrees counter-clockwise about z, giving
        // roughly (-0.5, 0.87), which tilts the toss to the left; the whole range spans 60
        // degrees.
        float randomAngle = Random.Range(-maxDeviation, maxDeviation);

        // 将随机角度应用到基准方向上（绕Z轴旋转）
        Vector2 randomDirection = Quaternion.AngleAxis(randomAngle, Vector3.forward) * baseDirection;

        return randomDirection;
    }

    private void FreezeInstantly()
    {
        if(_rb2d == null)
            return;
        // Switching to Kinematic and zeroing both velocities holds the coin where it was
        // collected.
        _rb2d.bodyType = RigidbodyType2D.Kinematic;
        _rb2d.linearVelocity = Vector2.zero;
        _rb2d.angularVelocity = 0f;
    }

    private void UnFreezeInstantly()
    {
        // OnRecycle undoes the freeze so that the next OnSpawn impulse can move the body.
        _rb2d.bodyType = RigidbodyType2D.Dynamic;
    }
}
