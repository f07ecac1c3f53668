// Stand-in for the NGUI plug-in's UISlider, written from its callers in src/: a progress bar the player drags.
public class UISlider : UIProgressBar
{
}
