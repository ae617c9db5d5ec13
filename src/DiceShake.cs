/*
 * Shakes a dice sprite by offsetting its position along a sine wave and swapping in a random face
 * at intervals. After the set time, it slows each frame until speed drops below 60. It then calls
 * onStop, and on the next frame it snaps back to its start position showing the valueStop face.
 */
using UnityEngine;

public class DiceShake : MonoBehaviour
{
    public float speed = 80;
    public float range = 7;
    public float GiaToc = 0.0015f;
    public bool isUsingSin = true;
    public Vector3 localStart = new Vector3();
    private float max = 0.2f;
    private bool isShake;
    private bool isShaking;
    private int valueStop;
    private float countTime;
    private float timeShake;
    private float totalTimeShake;
    private OnBossHkRespon onStop;
    // Use this for initialization
    void Awake()
    {
        localStart = transform.localPosition;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isShake)
        {
            isShaking = true;
            // Both axes use the same sine value. When isUsingSin is false, y is negated, so the
            // motion runs along the other diagonal.
            transform.localPosition = new Vector3(GetFloat(), GetFloat() * (isUsingSin == false ? -1 : 1), 0) + localStart;
            countTime += Time.deltaTime;
            if (countTime > max)
            {
                countTime = 0;
                // Range's upper bound is exclusive, so faces dice_01 to dice_06 are picked.
                string idRandom = "dice_" + Random.Range(1, 7).ToString("00");
                AtlasManager.LoadSprite(gameObject, idRandom);
            }
            totalTimeShake += Time.deltaTime;
            if (totalTimeShake > timeShake)
            {
                // Each frame past timeShake cuts speed by the GiaToc fraction and lengthens the
                // face interval. From 80 with 0.0015, it falls below 60 after about 192 frames.
                speed -= speed * GiaToc;
                max += max * GiaToc;
            }
            if (speed < 60)
            {
                if (onStop != null)
                {
                    onStop(null, null);
                }
                isShake = false;
            }
        }
        else if (isShaking)
        {
            isShaking = false;
            transform.localPosition = localStart;
            AtlasManager.LoadSprite(gameObject, "dice_" + valueStop.ToString("00"));
        }
    }

    float GetFloat()
    {
        return Mathf.Sin(Time.time * speed) * range;
    }
    /// <summary>
    /// Resets speed, the face interval and elapsed time, so the shake can be restarted while
    /// running.
    /// </summary>
    public void StartShake(float time, int value, OnBossHkRespon onStopShake)
    {
        speed = 80f;
        max = 0.2f;
        totalTimeShake = 0;
        timeShake = time;
        isShake = true;
        valueStop = value;
        onStop = onStopShake;
    }
}
