using UnityEngine;

public class PanelControl: MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Flips this object's own active state; a second call reverses the first.
    /// </summary>
    public void PanelToggle()
    {


        if (gameObject.activeSelf)
        {

            gameObject.SetActive(false);

        }
        else
        {

            gameObject.SetActive(true);




        }



    }
}
