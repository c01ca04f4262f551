// Stand-in for the quest library's manager: it keeps the player's car.
using UnityEngine;

public class QuestManagerC : MonoBehaviour
{
    public GameObject Player;
}
