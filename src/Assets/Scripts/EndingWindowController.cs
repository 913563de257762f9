using UnityEngine;
using UnityEngine.UI;

public class EndingWindowController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnClick() {
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
}
