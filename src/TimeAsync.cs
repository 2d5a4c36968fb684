/*
 * Runs a one-shot delay and then calls a callback. Starting a new delay or calling Stop cancels
 * the pending one, and its callback is skipped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public class TimeAsync {
    private CancellationTokenSource _cts;

    public async Task StartTimeAsync(float duration, Action onFinished) {
        _cts?.Cancel();
        _cts = new CancellationTokenSource();

        try {
            // Seconds become truncated milliseconds, so 1.25 becomes 1250; cancellation ends the
            // wait silently.
            await Task.Delay((int)(duration * 1000), _cts.Token);
            onFinished?.Invoke();
        }
        catch (TaskCanceledException) {

        }
    }

    // 带参数版本
    public async Task StartTimeAsync<T>(float duration, T data, Action<T> onFinished) {
        _cts?.Cancel();
        _cts = new CancellationTokenSource();

        try {
            await Task.Delay((int)(duration * 1000), _cts.Token);
            onFinished?.Invoke(data);
        }
        catch (TaskCanceledException) { }
    }

    /// <summary>
    /// 提前终止计时
    /// </summary>
    public void Stop() => _cts?.Cancel();
}
