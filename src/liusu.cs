using UnityEngine;

public class liusu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// //更多游戏
    /// </summary>
    public void moreGame()
    {
        // The string is the method name passed to the Android side, so it must match there.
        CallAndroidUtil.GetInstance.CallAndroid("moreGame");
    }

    /// <summary>
    /// //隐私政策
    /// </summary>
    public void YinSi()
    {
        CallAndroidUtil.GetInstance.CallAndroid("YinSi");
    }
}
