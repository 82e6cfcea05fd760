using UnityEngine;
using FairyGUI;

namespace engine.utils
{
	// Rolls the number shown in a text field up to the latest total in about half a second.
	public class FGUIAddNumAnim
	{
		GTextField _text;
		string _prefix;
		float _shown;
		float _rate;
		int _total;

		public FGUIAddNumAnim(GTextField text, string prefix)
		{
			_text = text;
			_prefix = prefix;
		}

		public void Add(int n, int total)
		{
			_total = total;
			_rate = Mathf.Max(_rate, (total - _shown) * 2f);
		}

		public void Update()
		{
			if (_shown < _total)
			{
				_shown = Mathf.Min(_total, _shown + _rate * Time.deltaTime);
				if (_shown >= _total)
				{
					_rate = 0;
				}
				_text.text = _prefix + (int)_shown;
			}
		}

		public void ClearVal()
		{
			_shown = _rate = _total = 0;
			_text.text = _prefix + 0;
		}
	}
}
