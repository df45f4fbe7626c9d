using UnityEngine;

public class UpdateColor : MonoBehaviour
{
    public tk2dSprite star;
    float a;
    float t;
    // Use this for initialization
 void Start ()
    {
         // A random phase keeps stars from twinkling in unison.
         t = UnityEngine.Random.Range(0,2*Mathf.PI);
            float s = UnityEngine.Random.Range(0.5f,1f);
         star.scale = new Vector3(s,s,1);
    }

    // Update is called once per frame
    void Update ()
    {
    t+=Time.deltaTime*5;
      // Alpha swings between 0.1 and 2.1, one cycle per 1.26 seconds.
      a = Mathf.Sin(t)+0.5f+0.6f;
        star.color = new Color(1, 1, 1,a);
    }
}
