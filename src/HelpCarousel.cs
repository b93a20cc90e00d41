/*
 * Pages through help steps with a slide animation. Activate shows step 0. Next and Prev place the
 * target step one unit to the side, then slide it and the current step across over repeated
 * 0.1-second ticks before hiding every step but the current one. animIndex doubles as a busy flag,
 * so presses during a slide are ignored.
 */
using UnityEngine;

public class HelpCarousel : MonoBehaviour {
	public Transform[] Steps;
	public Button PrevButton;
	public Button NextButton;
	
	private int stepIdx = 0;
	private int animIndex = 0;
	private int maxAnimSteps = 0;
	private float animStep = 0.1f;
	
	private void Start() {
		NextButton.ButtonUp += new System.EventHandler(HandleNextButtonUp);
		PrevButton.ButtonUp += new System.EventHandler(HandlePrevButtonUp);
		
		// With animStep 0.1, 1/0.1 rounds up to 10 ticks, which move each step 10 × 0.1 = 1 unit,
		// the same offset the buttons start from.
		maxAnimSteps = Mathf.CeilToInt(1/animStep);
	}
	
	public void Activate() {
		stepIdx = 0;
		Steps[0].position = Vector3.zero;
		RefreshSteps();
		RefreshSwitchButtons();
	}
	
	private void HandleNextButtonUp(object sender, System.EventArgs e) {
		if(animIndex == 0) {
			stepIdx++;
			Steps[stepIdx].position = new Vector3(1, 0, 0);
			Steps[stepIdx].gameObject.SetActive(true);
			InvokeRepeating("AnimateNextStep", 0, 0.1f);
			RefreshSwitchButtons();
		}
	}
	
	private void HandlePrevButtonUp(object sender, System.EventArgs e) {
		if(animIndex == 0) {
			stepIdx--;
			Steps[stepIdx].position = new Vector3(-1, 0, 0);
			Steps[stepIdx].gameObject.SetActive(true);
			InvokeRepeating("AnimatePrevStep", 0, 0.1f);
			RefreshSwitchButtons();
		}
	}
	
	private void RefreshSwitchButtons() {
		// Next is hidden on the last step and Prev on the first, which keeps stepIdx inside Steps.
		NextButton.gameObject.SetActive((stepIdx == Steps.Length - 1) ? false : true);
		PrevButton.gameObject.SetActive((stepIdx == 0) ? false : true);
	}
	
	private void RefreshSteps() {
		for(int i = 0; i < Steps.Length; i++) {
			Steps[i].gameObject.SetActive((stepIdx == i) ? true : false);
		}
	}
	
	private void AnimateNextStep() {
		Steps[stepIdx].Translate(new Vector3(-animStep, 0, 0));
		Steps[stepIdx - 1].Translate(new Vector3(-animStep, 0, 0));
		
		animIndex++;
		if(animIndex >= maxAnimSteps) {
			animIndex = 0;
			CancelInvoke("AnimateNextStep");
			RefreshSteps();
		}
	}
	
	private void AnimatePrevStep() {
		Steps[stepIdx].Translate(new Vector3(animStep, 0, 0));
		Steps[stepIdx + 1].Translate(new Vector3(animStep, 0, 0));
		
		animIndex++;
		if(animIndex >= maxAnimSteps) {
			animIndex = 0;
			CancelInvoke("AnimatePrevStep");
			RefreshSteps();
		}
	}
	
	/// <summary>
	/// Clearing animIndex when a slide is cancelled keeps later presses from being blocked. Steps
	/// can be left partway across until Activate or the next slide repositions them.
	/// </summary>
	private void OnDisable() {
		animIndex = 0;
		CancelInvoke("AnimatePrevStep");
		CancelInvoke("AnimateNextStep");
	}
}
