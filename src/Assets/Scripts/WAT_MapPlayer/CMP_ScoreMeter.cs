/*
 * Smoothly counts a seven-digit display toward the last value passed to setNumbers. Each frame it
 * lerps _current toward the target and shows the rounded value zero-padded, and fadeOut fades the
 * seven digits over one second.
 */
using UnityEngine;

public class CMP_ScoreMeter : MonoBehaviour {
	public CNumberView m_numberView;

	[SerializeField] int _lllll = 0;
	int _not_target;

	private int _target {
		// The target is stored XORed with the serialized _lllll, and the getter XORs again to read
		// it back.
		get { return _not_target ^ _lllll; }
		set { _not_target = value ^ _lllll; } }

	float _current;

	int _plainTarget;

	void Start() {
		_target = 0;
	}

	void Update() {
		if (Mathf.RoundToInt(_current) != _target) {
			_current = Mathf.Lerp(_current, _target, 31.249998f * Time.deltaTime);
			_setNumbers(Mathf.RoundToInt(_current));
		}
	}

	public void setNumbers(int num) {
		_target = num;

		_plainTarget = num;
	}

	private void _setNumbers(int num) {
		m_numberView.number = string.Format("{0:0000000}", num);
	}

	public void fadeOut() {
		for (int x = 0; x < 7; x ++) {
			iTween.FadeTo(m_numberView.digits[x].gameObject, 0, 1);
		}
	}
}
