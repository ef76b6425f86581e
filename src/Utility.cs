using System.Collections;
using UnityEngine;

//This is the script with the helpers the UIManager uses. It sits beside the UIManager and runs its fades and moves as coroutines.
public class Utility : MonoBehaviour
{
    public Coroutine ChangeCanvasAlpha(CanvasGroup _cg, float _alpha, float _seconds)
    {
        float _startAlpha = _cg.alpha;

        return StartCoroutine(Ease(t => _cg.alpha = Mathf.Lerp(_startAlpha, _alpha, t), _seconds));
    }

    public Coroutine Move(RectTransform _rt, Vector3 _position, float _seconds)
    {
        Vector3 _startPosition = _rt.anchoredPosition;

        return StartCoroutine(Ease(t => _rt.anchoredPosition = Vector3.Lerp(_startPosition, _position, t), _seconds));
    }

    public Coroutine Scale(RectTransform _rt, Vector3 _scale, float _seconds)
    {
        Vector3 _startScale = _rt.localScale;

        return StartCoroutine(Ease(t => _rt.localScale = Vector3.Lerp(_startScale, _scale, t), _seconds));
    }

    //The coroutines returned above can be stopped with this method. A coroutine that was never started is null.
    public void Stop(Coroutine _cr)
    {
        if (_cr != null)
        {
            StopCoroutine(_cr);
        }
    }

    //"1234" becomes "1 2 3 4"
    public static string GetStringWithSpaceBetweenCharacters(string _text)
    {
        return string.Join(" ", _text.ToCharArray());
    }

    public static void SetVolume(AudioSource _as, float _volume)
    {
        _as.volume = _volume;
    }

    //Moves t from 0 to 1 over the given seconds, one step each frame.
    private IEnumerator Ease(System.Action<float> _apply, float _seconds)
    {
        float t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime / _seconds;
            _apply(t);

            yield return null;
        }
    }
}
