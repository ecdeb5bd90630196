/*
 * Eases a displayed bit count toward the target set through SetBit, but only once the shop scene
 * reports its setup has ended. Each frame it writes the truncated current value to the shop UI
 * manager and plays a sound effect at a throttled rate.
 */
using UnityEngine;

public class CShopSetBit : MonoBehaviour
{
    public AudioClip m_fx;

    float target = 0;

    const float speedDpsFactor = 10.0f;

    float bitTemp = 0.0f;

    float now = -1;

    public void SetBit(int bit)
    {
        target = bit;
    }

    // Update is called once per frame
    void Update()
    {
        if (CSingleton<CShopSceneMgr>.Instance.m_setupEnd)
        {
            if (!Mathf.Approximately(now, target))
            {
                // Each frame closes a share of the remaining gap equal to 10 times deltaTime. At
                // 60 fps that is about a sixth of the gap. A frame of 0.1 s or longer jumps
                // straight to the target.
                now = Mathf.Lerp(now, target, speedDpsFactor * Time.deltaTime);
                if (Mathf.Approximately(now, target))
                {
                    now = target;
                }

                CSingleton<C4_ShopUI_MasterManager>.Instance.userBitCount = (int)now;

                if (Time.frameCount % 3 == 0 && Mathf.Abs(now - bitTemp) >= 1)
                {
                    CSFX_Mgr.Play(m_fx);
                    bitTemp = now;
                }
            }
        }
    }
}
