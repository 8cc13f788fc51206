/*
 * Captures the camera's view into a PNG in a folder under the user's Pictures directory. Pressing
 * P, or calling TakeHiResShot, raises a counter, saves it in PlayerPrefs, plays a sound and sets a
 * flag. Update then renders the camera into an offscreen texture at a fixed size, reads the pixels
 * back and writes the file. Registered duck renderers are turned on for the shot and can be turned
 * off again afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class screenshot : MonoBehaviour {
    public bool DisableDucksAfterScreenShoot = true;
    private AudioSource aux;
    public bool canTakeScreen;
    public bool othercam;
    public Camera activecam;
    /// <summary>
    /// Output size before scaling; with scale 1 shots are 3840 by 2160.
    /// </summary>
    private int resWidth = 3840;
    private int resHeight = 2160;
    public bool takeHiResShot = false;
    private int scale = 1;
    public int numfoto;
    private string path = "";
    private bool isTransparent = false;
    private List<MeshRenderer> ducksToEnable;
    void Start() {
        canTakeScreen = true;
        aux = GetComponent<AudioSource>();
        activecam = GetComponent<Camera>();
        // The counter persists across sessions, so file names keep counting up instead of
        // overwriting earlier shots.
        if (PlayerPrefs.HasKey("numfoto")) {
            numfoto = PlayerPrefs.GetInt("numfoto");
        } else {
            numfoto = 0;
        }

        ducksToEnable = new List<MeshRenderer>();
    }
    public void TakeHiResShot() {
        Debug.Log("Taking Screenshot");
        // The counter is raised and saved before capture, so the first shot is numbered 1.
        numfoto += 1;
        PlayerPrefs.SetInt("numfoto", numfoto);
        PlayerPrefs.Save();
        takeHiResShot = true;
        aux.Play();
    }

    public void SetDucksStatus(bool enable)
    {
        foreach (MeshRenderer mesh in ducksToEnable)
        {
            mesh.enabled = enable;
        }
    }

    public void AddDuckToEnable(MeshRenderer m)
    {
        ducksToEnable.Add(m);
    }

    public void RemoveDuckToEnable(MeshRenderer m)
    {
        ducksToEnable.Remove(m);
    }

    private void Update() {
        // canTakeScreen only gates the P key, not direct calls to TakeHiResShot.
        if (Input.GetKeyDown(KeyCode.P) && canTakeScreen) {
            TakeHiResShot();
        }

        // The flag is set in TakeHiResShot, so a P press captures in the same Update, after the
        // key check.
        if (takeHiResShot) {
            int resWidthN = resWidth * scale;
            int resHeightN = resHeight * scale;
            // A 24-bit depth buffer is requested so the offscreen render gets depth testing.
            RenderTexture rt = new RenderTexture(resWidthN, resHeightN, 24);
            activecam.targetTexture = rt;
            TextureFormat tFormat;
            // ARGB32 keeps an alpha channel; RGB24 drops it.
            if (isTransparent) {
                tFormat = TextureFormat.ARGB32;
            } else {
                tFormat = TextureFormat.RGB24;
            }
            // Ducks in ducksToEnable are turned on before Render so they appear in the image.
            SetDucksStatus(true);
            
            Texture2D screenShot = new Texture2D(resWidthN, resHeightN, tFormat, false);
            activecam.Render();
            // ReadPixels reads from RenderTexture.active, so rt must be made active before
            // reading.
            RenderTexture.active = rt;
            screenShot.ReadPixels(
                new Rect(0, 0, resWidthN, resHeightN), 0, 0);
            // Clearing the target sends the camera back to the screen, and clearing the active
            // texture lets rt be destroyed.
            activecam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            if (DisableDucksAfterScreenShoot)
            {
                SetDucksStatus(false);
            }
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename;

            // The folder is made with backslash separators and created if absent, so the later
            // write does not fail on a missing directory.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + @"\Placid Plastic Duck Simulator";

            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

            if (!othercam) {

                // With numfoto at 1 this gives photo1.png.
                filename = path + @"\photo" + numfoto + ".png";
            } else {

                // This name adds one more, so numfoto 1 gives fotofp2.png.
                filename = path + @"\fotofp" + (numfoto + 1) + ".png";
            }

            System.IO.File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            // Clearing the flag limits each request to one capture.
            takeHiResShot = false;
        }
    }

}
