/*
 * Unity component that reads GameData.Get once at Start, keeping nothing.
 */
using UnityEngine;

public class GameDataFirstLoad : MonoBehaviour
{
    public GameDataFirstLoad()
    {
        
    }

    void Start()
    {
        GameData CurGameData = GameData.Get;
    }

    void Update()
    {
    
    }
}
