using UnityEngine;

public class MovieMan : MonoBehaviour
{
	private static Color BGColor = Color.black;

	/// <summary>
	/// Each name is the enum member's name plus ".mp4", so CutScene03 gives "CutScene03.mp4". Any
	/// other ID gives an empty string and no movie plays.
	/// </summary>
	private static string GetMovieName(MovieID ID)
	{
		switch (ID)
		{
			case MovieID.CutScene01:
				return MovieID.CutScene01 + ".mp4";
			case MovieID.CutScene02:
				return MovieID.CutScene02 + ".mp4";
			case MovieID.CutScene03:
				return MovieID.CutScene03 + ".mp4";
			case MovieID.CutScene04:
				return MovieID.CutScene04 + ".mp4";
			case MovieID.CutScene05:
				return MovieID.CutScene05 + ".mp4";
			case MovieID.CutScene06:
				return MovieID.CutScene06 + ".mp4";
			case MovieID.CutScene07:
				return MovieID.CutScene07 + ".mp4";
		}
		
		return string.Empty;
	}
	
	public static void PlayFullScreenMovie(MovieID ID)
	{	
		// default to fit aspect ratio with black borders if needed
		FullScreenMovieScalingMode ScaleMode = FullScreenMovieScalingMode.AspectFit;
	
		string MovieName = GetMovieName(ID);	
		// Read before marking it seen. The first viewing then hides the controls, and later
		// viewings can be cancelled by input.
		bool SeenMovieAlready = GameSave.Instance.HasSeenMovie(ID);
		
		GameSave.Instance.SetMovieSeen(ID);
		
		if (string.IsNullOrEmpty(MovieName) == false)
		{

			FullScreenMovieControlMode ControlMode = (SeenMovieAlready == true) ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden;
			//Plays a full screen movie on the main display.  Black bar on bottom and top (because our movies are 16:9)
			Handheld.PlayFullScreenMovie(MovieName, BGColor, ControlMode, ScaleMode);	
		}
	}
}
