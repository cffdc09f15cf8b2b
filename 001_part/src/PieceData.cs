/*
 * Holds one card's record and the collection state of its pieces. piece_Data keeps two characters
 * per piece, and the first of each pair is a digit read or written at index pieceNum × 2.
 * GetPieceResult parses that digit and SetPieceRezult overwrites it with "1".
 */
using UnityEngine;

public class PieceData{
	int dataNumber;
	string card_Name;
	string card_Asset_Name;
	int card_ID;
	int char_ID;
	int rare_ID;
	string piece_Data;
	int piece_Num;
	int pc_ID;
	
	const int pieceDataMax = 24; //(4*6)

	public void SetPieceData( int dataNumber_, string card_Name_, string card_Asset_Name_, int card_ID_, int char_ID_,
	                     int rare_ID_, string piece_Data_, int piece_Num_, int pc_ID_ )
	{
		dataNumber			= dataNumber_;
		card_Name			= card_Name_;
		card_Asset_Name		= card_Asset_Name_;
		card_ID				= card_ID_;
		char_ID				= char_ID_;
		rare_ID				= rare_ID_;
		piece_Data			= piece_Data_;
		piece_Num			= piece_Num_;
		pc_ID				= pc_ID_;
	}

	/// <summary>
	/// Marks a piece as collected. Piece 3 rewrites index 6 and leaves the other characters
	/// unchanged. An index past the string end makes Remove throw.
	/// </summary>
	public void SetPieceRezult( int pieceNum_ )
	{
		int instPos			= pieceNum_ * 2;
		string replaceChar	= piece_Data;

		replaceChar			= replaceChar.Remove( instPos, 1 );
		replaceChar			= replaceChar.Insert( instPos, "1" );

		piece_Data			= replaceChar;
	}

	/// <summary>
	/// Adds to the stored count; the value passed may be negative.
	/// </summary>
	public void AddPieceNum( int itera_ )
	{
		piece_Num			+= itera_;
	}

	public void SetPieceNum( int num_ )
	{
		piece_Num 			= num_;
	}

	public int GetPieceMax()
	{
		return pieceDataMax;
	}

	public int GetDataNumber()
	{
		return dataNumber;
	}

	public string GetCard_Name()
	{
		return card_Name;
	}

	public string GetCard_Asset_Name()
	{
		return card_Asset_Name;
	}

	public int GetCard_ID()
	{
		return card_ID;
	}

	public int GetChar_ID()
	{
		return char_ID;
	}
	public int GetRare_ID()
	{
		return rare_ID;
	}

	public string GetPiece_Data()
	{
		return piece_Data;
	}

	public int GetPieceNum()
	{
		return piece_Num;
	}

	public int GetPc_ID()
	{
		return pc_ID;
	}

	/// <summary>
	/// Piece 5 reads the character at index 10. Substring throws when the index is beyond the
	/// string, and int.Parse throws on a character that is not a digit.
	/// </summary>
	public int GetPieceResult( int pieceNum_ )
	{
		int result		= -1;
		int instPos		= pieceNum_ * 2;
		string trueChar	= piece_Data;

		trueChar 		= trueChar.Substring( instPos, 1 );
		result			= int.Parse( trueChar );

		return result;
	}

}
