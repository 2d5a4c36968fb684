/*
 * Shows an announcement panel by activating this component's GameObject. The overloads first write
 * greeting lines, an optional title and body text into the assigned TextMeshPro labels.
 */
using TMPro;
using UnityEngine;

public class Announcement : MonoBehaviour
{
    public TextMeshProUGUI announcementHello;
    public TextMeshProUGUI announcementHello2;
    public TextMeshProUGUI announcementTitle;
    public TextMeshProUGUI announcementContent;

    /// <summary>
    /// Changes no label, so text from an earlier call or from the scene stays shown.
    /// </summary>
    public void ShowAnnouncement()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves the title label unchanged.
    /// </summary>
    public void ShowAnnouncement(string hello1, string hello2, string content)
    {
        announcementHello.text = hello1;
        announcementHello2.text = hello2;
        announcementContent.text = content;
        gameObject.SetActive(true);
    }

    public void ShowAnnouncement(string hello1, string hello2, string title, string content)
    {
        announcementHello.text = hello1;
        announcementHello2.text = hello2;
        announcementTitle.text = title;
        announcementContent.text = content;
        gameObject.SetActive(true);
    }
}
