/*
 * Holds a serialized chart (audio, bars per minute, time offset, background and three note lists
 * for the center, left and right regions) and turns chart text into note objects.
 * CMapTxtReader.Read drops blank and '/'-led lines, joins the rest, splits it into '#'-separated
 * bars of the form "number:notes", then into ';'-separated notes whose first letter picks the
 * kind. A note's time is its bar number plus a fraction of the bar plus a running offset.
 * Division, offset and last-seen values are static fields reset at each Read and shared by every
 * call. Chain and hold notes are linked through m_subNote and m_subId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CMapAsset : CScriptableObject
{
	[SerializeField]
	public string m_mapID;

	[SerializeField]
	public AudioClip m_audio;

	[SerializeField]
	public float m_barPerMin;

	[SerializeField]
	public float m_timeOffset;

    [SerializeField]
    public GameObject m_GPBackground;

	[SerializeField]
	public CMapNoteListAsset m_notes = new CMapNoteListAsset(EMapPlayRegionSide.CENTER);

	[SerializeField]
	public CMapNoteListAsset m_notesLeft = new CMapNoteListAsset(EMapPlayRegionSide.LEFT);

	[SerializeField]
	public CMapNoteListAsset m_notesRight = new CMapNoteListAsset(EMapPlayRegionSide.RIGHT);

	[SerializeField]
	public EMapPlayRegionType m_leftRegion;

	[SerializeField]
	public EMapPlayRegionType m_rightRegion;

	/// <summary>
	/// Looks the song up by m_mapID in the global song list; yields null while that list is not
	/// loaded.
	/// </summary>
	public CSongList.SongData songData
	{
		get
		{
			if (CSongList.songList != null)
			{
				return CSongList.songList.getByMapID(m_mapID);
			}
			return null;
		}
	}

	/// <summary>
	/// Orders each region's notes by ascending time; List.Sort is unstable, so notes with equal
	/// times may change relative order.
	/// </summary>
	public void sort()
	{
		m_notes.m_notes.Sort((CMapNoteAsset n1, CMapNoteAsset n2) => n1.m_time.CompareTo(n2.m_time));
		m_notesLeft.m_notes.Sort((CMapNoteAsset n1, CMapNoteAsset n2) => n1.m_time.CompareTo(n2.m_time));
		m_notesRight.m_notes.Sort((CMapNoteAsset n1, CMapNoteAsset n2) => n1.m_time.CompareTo(n2.m_time));
	}

	public override List<UnityEngine.Object> getSubObject()
	{
		return null;
	}
}
[System.Serializable]
public class CMapNoteListAsset
{
	[SerializeField]
	public List<CMapNoteAsset> m_notes = new List<CMapNoteAsset>();

	public CMapNoteListAsset(EMapPlayRegionSide side)
	{
	}

	/// <summary>
	/// Linear scan returning the first note with a matching id, or null when there is none.
	/// </summary>
	public CMapNoteAsset getByID(int id)
	{
		foreach (CMapNoteAsset note in m_notes)
		{
			if (note.m_id == id)
			{
				return note;
			}
		}
		return null;
	}
}
[System.Serializable]
public class CMapNoteAsset
{
	[SerializeField]
	public int m_id;

	[SerializeField]
	public EMapNoteType m_type;

	[SerializeField]
	public float m_time;

	[SerializeField]
	public float m_position;

	/// <summary>
	/// Next note of a chain or the end of a hold; m_subId holds its id, or -1 when there is none.
	/// </summary>
	[SerializeField]
	public CMapNoteAsset m_subNote;

	[SerializeField]
	public float m_width = 1f;

	[SerializeField]
	public int m_subId = -1;

	/// <summary>
	/// Shallow copy: the clone shares the same m_subNote object.
	/// </summary>
	public CMapNoteAsset clone()
	{
		return new CMapNoteAsset
		{
			m_id = m_id,
			m_type = m_type,
			m_time = m_time,
			m_position = m_position,
			m_width = m_width,
			m_subId = m_subId,
			m_subNote = m_subNote
		};
	}
}
public class CMapTxtReader
{
	/// <summary>
	/// Field indexes within a space-separated note: time at 0 (TIME's default), position at 1 and
	/// width at 2.
	/// </summary>
	private static int POS = 1;

	private static int WIDTH = 2;

	private static int TIME;

	/// <summary>
	/// Values reused when a note's field does not parse as an integer.
	/// </summary>
	private static int lastTIME;

	private static int lastPOS = 25;

	private static int lastWIDTH = 10;

	/// <summary>
	/// Ticks per bar for times written without "/divisor".
	/// </summary>
	private static int noteDivision = 96;

	private static float noteOffset;

	/// <summary>
	/// Line breaks carry no meaning, since kept lines are joined without a separator; the result is
	/// sorted by time, while m_id still reflects parse order.
	/// </summary>
	public static List<CMapNoteAsset> Read(string text)
	{
		lastTIME = 0;
		lastPOS = 25;
		lastWIDTH = 10;
		noteDivision = 96;
		noteOffset = 0f;
		string[] lines = text.Split('\n');
		string filtered = string.Empty;
		foreach (string rawLine in lines)
		{
			string line = rawLine.Trim();
			if (filter(line))
			{
				filtered += line;
			}
		}
		List<CMapNoteAsset> list = readFiltered(filtered);
		list.Sort((CMapNoteAsset n1, CMapNoteAsset n2) => n1.m_time.CompareTo(n2.m_time));
		return list;
	}

	private static bool filter(string line)
	{
		// Drops lines shorter than two characters and lines starting with '/', such as "//"
		// comments.
		if (line.Length < 2)
		{
			return false;
		}
		if (line[0] == '/')
		{
			return false;
		}
		return true;
	}

	private static List<CMapNoteAsset> readFiltered(string text)
	{
		List<CMapNoteAsset> list = new List<CMapNoteAsset>();
		// The segment before the first '#' is empty and is skipped by the length check.
		string[] bars = text.Split('#');
		foreach (string barText in bars)
		{
			string[] parts = barText.Split(':');
			if (parts[0].Length > 1)
			{
				readBar(list, int.Parse(parts[0].Trim()), parts[1].Trim());
			}
		}
		return list;
	}

	private static void readBar(List<CMapNoteAsset> notes, int barNumber, string bar)
	{
		string[] noteTexts = bar.Split(';');
		foreach (string noteText in noteTexts)
		{
			if (noteText.Length > 1)
			{
				readNote(notes, barNumber, noteText.Trim());
			}
		}
	}

	private static void readNote(List<CMapNoteAsset> notes, int barNumber, string nText)
	{
		// 'n' normal, 'c' chain, 'h' hold, 'd' division, 'e' offset; any other letter is ignored.
		char c = nText[0];
		string line = nText.Substring(1).Trim();
		switch (c)
		{
		case 'n':
		{
			CMapNoteAsset normalNote = readSubNote(line, barNumber);
			normalNote.m_type = EMapNoteType.NORMAL;
			normalNote.m_id = notes.Count;
			normalNote.m_subId = -1;
			notes.Add(normalNote);
			break;
		}
		case 'c':
		{
			// "c A - B - C" yields three linked CHAIN notes with consecutive ids; each points to
			// the next, and the last gets m_subId -1.
			string[] chainParts = line.Split('-');
			CMapNoteAsset previous = null;
			foreach (string part in chainParts)
			{
				CMapNoteAsset current = readSubNote(part.Trim(), barNumber);
				current.m_type = EMapNoteType.CHAIN;
				current.m_id = notes.Count;
				notes.Add(current);
				if (previous == null)
				{
					previous = current;
					previous.m_subId = -1;
					continue;
				}
				previous.m_subNote = current;
				previous.m_subId = current.m_id;
				previous = current;
			}
			previous.m_subId = -1;
			break;
		}
		case 'h':
		{
			// Expects "start - end"; the end becomes a SUB note added right after the HOLD note,
			// so their ids are consecutive.
			string[] holdParts = line.Split('-');
			CMapNoteAsset holdNote = readSubNote(holdParts[0].Trim(), barNumber);
			holdNote.m_type = EMapNoteType.HOLD;
			CMapNoteAsset holdEnd = readSubNote(holdParts[1].Trim(), barNumber);
			holdEnd.m_type = EMapNoteType.SUB;
			holdNote.m_subNote = holdEnd;
			holdNote.m_id = notes.Count;
			notes.Add(holdNote);
			holdEnd.m_id = notes.Count;
			notes.Add(holdEnd);
			holdNote.m_subId = holdEnd.m_id;
			holdEnd.m_subId = -1;
			break;
		}
		case 'd':
		{
			int division;
			// Affects only notes parsed after this line; a non-integer value is ignored.
			if (int.TryParse(line, out division))
			{
				noteDivision = division;
			}
			break;
		}
		case 'e':
		{
			int offsetValue = 0;
			float divisor = noteDivision;
			string offsetText = line;
			// Accepts "k" or "k/div" and shifts all later notes cumulatively; with division 96, "e
			// 48" subtracts 1 - 48/96 = 0.5 from noteOffset.
			if (line.Contains("/") && float.TryParse(line.Split('/')[1], out divisor))
			{
				offsetText = line.Split('/')[0];
			}
			if (int.TryParse(offsetText, out offsetValue))
			{
				noteOffset -= 1f - (float)offsetValue / divisor;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Parses "time pos [width]". With division 96, no offset and bar 3, "24 30 20" gives time 3 +
	/// 24/96 = 3.25, width 2.0 and position 3.0 - 1.0 = 2.0.
	/// </summary>
	private static CMapNoteAsset readSubNote(string line, int barNumber)
	{
		string[] fields = line.Split(' ');
		CMapNoteAsset note = new CMapNoteAsset();
		float divisor = noteDivision;
		string timeText = fields[TIME];
		int timeValue = 0;
		// With "t/div" the numerator is the time; if the numerator fails to parse, lastTIME is
		// used with the new divisor.
		if (fields[TIME].Contains("/") && float.TryParse(fields[TIME].Split('/')[1], out divisor))
		{
			timeText = fields[TIME].Split('/')[0];
		}
		else
		{
			divisor = noteDivision;
		}
		if (int.TryParse(timeText, out timeValue))
		{
			lastTIME = timeValue;
		}
		else
		{
			timeValue = lastTIME;
		}
		float fraction = (float)timeValue / divisor;
		note.m_time = (float)barNumber + fraction + noteOffset;
		// Out-of-range notes are only logged and are still returned.
		if (note.m_time < 0f || note.m_time > 300f)
		{
			Debug.LogError("Note out bound! Bar Number:" + barNumber);
		}
		int posValue = 0;
		if (int.TryParse(fields[POS], out posValue))
		{
			lastPOS = posValue;
		}
		else
		{
			posValue = lastPOS;
		}
		note.m_position = (float)posValue / 10f;
		if (note.m_position < -2f || note.m_position > 7f)
		{
			Debug.LogError("Note out bound! Bar Number:" + barNumber);
		}
		// A missing width means width 1 and leaves lastWIDTH unchanged.
		if (fields.Length <= WIDTH)
		{
			note.m_width = 1f;
		}
		else
		{
			int widthValue = 0;
			if (int.TryParse(fields[WIDTH], out widthValue))
			{
				lastWIDTH = widthValue;
			}
			else
			{
				widthValue = lastWIDTH;
			}
			note.m_width = (float)widthValue / 10f;
		}
		// Turns the parsed center position into the note's left edge.
		note.m_position -= note.m_width / 2f;
		return note;
	}
}
