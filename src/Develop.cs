/*
 * Draws a box at the top-left in every OnGUI pass, edit mode included, holding an FPS readout when
 * IsShowFps is set.
 */
using System.Linq;
using System.Text;

using UnityEngine;

using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class Develop : MonoBehaviour
{
    public bool IsShowFps;



    void Start()
    {


    }



    public void OnGUI()
    {
        StringBuilder strFPS = new StringBuilder();
        if ( IsShowFps )
        {
            // One frame's 1 / deltaTime, unsmoothed: a 0.02 s frame shows "50.0".
            strFPS.Append( "fps:" + ( ( 1 / Time.deltaTime ) ).ToString( "0.0" ) );
        }
        GUI.Box( new Rect( 5 , 5 , 100 , 60 ) , string.Empty );
        GUI.Label( new Rect( 10 , 5 , 1000 , 200 ) , strFPS.ToString() );

    }
}
