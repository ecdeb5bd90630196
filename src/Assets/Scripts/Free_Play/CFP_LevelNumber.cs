/*
 * Counts a level number up from 0 to a target with an easing lerp. It snaps to the target once
 * within 0.5 and shifts two-digit numbers right to re-centre them.
 */
using UnityEngine;

public class CFP_LevelNumber : MonoBehaviour {

    public CNumberView number;

    private float current;

    public int targetNumber;

	void Start () {
	
	}
	
	void Update () {
        if(Mathf.Abs(current - targetNumber) > 0.01f)
        {
            // Moves about 9·deltaTime of the remaining gap per frame. The (int) cast below
            // truncates, so the shown value trails slightly until the snap.
            current = Mathf.Lerp(current, targetNumber, 9 * Time.deltaTime);

            if (Mathf.Abs(current - targetNumber) < 0.5f)
                current = targetNumber;
            setNumberInternal((int)current);
        }
	}

    public void setNumber(int num)
    {
        targetNumber = num;
        // Restarting from 0 makes every new number count up again.
        current = 0;
    }

    private void setNumberInternal(int num)
    {
        number.number = num.ToString();
        if(num.ToString().Length == 2)
        {
            // A two-digit number is moved 15 units right. Any other length uses x = 0.
            number.transform.localPosition = new Vector3(15, -4, -20);
        }
        else
        {
            number.transform.localPosition = new Vector3(0, -4, -20);
        }
    }
}
