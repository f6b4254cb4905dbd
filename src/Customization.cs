/*
 * Keeps the local player's display name in step with a text field, storing a blank entry as
 * "Player" and saving each change.
 */
using TMPro;
using UnityEngine;

public class Customization : MonoBehaviour
{
    [System.Serializable]
    private class References
    {
        public TMP_InputField nameField;
    }
    
    [SerializeField] private References refs;
    
    private void Start()
    {
        if (string.IsNullOrEmpty(LocalPlayerData.Instance.name))
            SetName("Player");
        else
            refs.nameField.text = LocalPlayerData.Instance.name;
    }

    public void SetName(string name)
    {
        // Names that are empty or made only of spaces fall back to "Player".
        var cleanName = (string.IsNullOrEmpty(name.Replace(" ", "")) ? "Player" : name);
        
        LocalPlayerData.Instance.name = cleanName;
        refs.nameField.text = cleanName;
        LocalPlayerData.Instance.Save();
    }

    public void ClearField()
    {
        refs.nameField.text = "";
    }
}
