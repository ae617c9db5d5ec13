/*
 * Jitters an object around its starting local position. After a 0.75 s delay on each enable, it
 * picks a random target within 10 units on x and y every 0.015 to 0.05 s and moves toward it at
 * 100 units per second.
 */
using System;
using UnityEngine;

public class VibratingStone: MonoBehaviour
{
    Vector3 originPos;
    Vector3 rndOffsetPos;
    float rndDuration;
    float counter;
    float delayCounter;
    float RADIUS_RANGE = 0.5f;

	void Start () {
        originPos = this.transform.localPosition;
	}

    void OnEnable()
    {
        delayCounter = 0.75f;
    }
	
	void Update () {
        if(delayCounter > 0){
            delayCounter -= Time.deltaTime;
        }
        else{
            if (counter > 0)
            {
                counter -= Time.deltaTime;
            }
            else
            {
                rndOffsetPos = originPos + (Vector3)UnityEngine.Random.insideUnitCircle * 10;
                // Random.value lies in [0,1], so durations range from 0.015 to 0.05 seconds.
                rndDuration = (float)(UnityEngine.Random.value * 0.035 + 0.015);
                counter = rndDuration;
            }
            this.transform.localPosition = Vector3.MoveTowards (this.transform.localPosition, rndOffsetPos, 100* Time.deltaTime);
        }
	}	
}
