/*
 * Holds top bar view references: the rank image and text set in the inspector, and four sliders
 * under a CueSettings child that Init finds by name.
 */
using UnityEngine;
using Assets.Scripts.Common.View.Mediators;
using UnityEngine.UI;

public class TopBarView : View {
	public GameObject panel;
	public Slider timeSlider;
	public Slider powerSlider;
	public Slider aimSlider;
	public Slider spinSlider;

    [Header("Owner Rank")]
    public Image RankImage;
    public Text RankText;
	
	public TopBarView(){}

	/// <summary>
	/// Each lookup fails with an exception if a named child is missing.
	/// </summary>
	public void Init(){

		panel = transform.Find ("CueSettings").gameObject;
		timeSlider = panel.transform.Find ("SliderTime").GetComponent<Slider> ();
		powerSlider = panel.transform.Find ("SliderPower").GetComponent<Slider> ();
		aimSlider = panel.transform.Find ("SliderAim").GetComponent<Slider> ();
		spinSlider = panel.transform.Find ("SliderSpin").GetComponent<Slider> ();
	}

}
