/*
 * Plays a scripted facial performance for the melon selected in sequence. Play(delay) schedules
 * StartAnimate, which runs the Animate coroutine. Animate starts this object's audio and fires
 * LeanTween value tweens in timed groups. Each tween feeds its current value to a named callback,
 * which sets a morpher shape weight, an eyelid texture offset or the mouth's local height. Reset
 * stops the audio and snaps that melon's values to the pose its timeline ends on. Oscar and Spike
 * use only morpher; Melonie and Gary also need their own fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FaceMorph : MonoBehaviour {
   
    //experiment 1    
    public Globals.Melon sequence;    
    public PolyMorpher morpher;
    
    //melonie    
    public MeshRenderer melonieBlinkingEye;
    public PolyMorpher melonieMouth;    
    public PolyMorpher melonieLips;
   
    //gary
    public MeshRenderer garyEyeLids;
    public PolyMorpher garyMouth;
    public PolyMorpher garyDrool;
	

    // Use this for initialization    
    void Start () {
        // Lets PauseManager switch this component's enabled flag whenever its Paused value is set.
        PauseManager.Instance.RegisterPauseable (this);       
    }
    
    
    
    public void Play ()
	{
		Play (0f);
	}
	
	public void Play (float delay)
	{		
		// Invoke calls a method by name after the delay. Invoking Animate that way would only
		// build its iterator without running it, so StartAnimate passes it to StartCoroutine
		// instead.
		Invoke ("StartAnimate", delay);		
	}
	
	void StartAnimate ()
	{
		StartCoroutine ("Animate");
	}
   
   
    
    /// <summary>
    /// Each branch is a timeline. Tweens started together run in parallel, and each WaitForSeconds
    /// sets when the next group begins. A wait longer than the tweens leaves a hold, and a shorter
    /// one lets tweens overlap. A sequence value with no branch plays only the audio.
    /// </summary>
    IEnumerator Animate () {   

        audio.Play ();
        
        
        // Oscar: weight 0 rises and then crossfades into weight 1, weight 1 falls, and weight 2
        // swings from 0.2 up to 1 and back to 0.2, the value Reset restores.
        if(sequence == Globals.Melon.Oscar)            
        {  
      
      	//start eye blink
		
            //blink 1
            LeanTween.value (gameObject, "updateValue0", 0, 1, 0.15f);                        
            yield return new WaitForSeconds(0.7f);
            
             LeanTween.value (gameObject, "updateValue0", 1, 0, 0.2f);
             LeanTween.value (gameObject, "updateValue1", 0, 1, 0.2f);
			yield return new WaitForSeconds(1.0f);            
			LeanTween.value (gameObject, "updateValue1", 1, 0, 0.15f);
			yield return new WaitForSeconds(0.1f);
            
            //blink 2
			LeanTween.value(gameObject, "updateValue2", 0.2f, 1, .3f);
			yield return new WaitForSeconds(0.7f);
			LeanTween.value(gameObject, "updateValue2", 1, 0.2f, 0.35f);
			// The 0.45 s wait outlasts the 0.35 s return, so the coroutine ends with weight 2
			// already back at 0.2.
			yield return new WaitForSeconds(0.45f);            
            
        }
        else if(sequence == Globals.Melon.Spike)
				{
			// Spike: weight 1 rises to 0.8 and holds. Weights 0 and 1 then swing together between
			// 0.1 and 0.6 in 0.17 s tweens, ending at 0.5 and 0, the pair Reset restores.
			LeanTween.value(gameObject, "updateValue1", 0f, 0.8f, 0.7f);
			yield return new WaitForSeconds(1.8f);
			LeanTween.value(gameObject, "updateValue0", 0.5f, 0.1f, 0.3f);
			LeanTween.value(gameObject, "updateValue1", 0.8f, 0.1f, 0.3f);
			yield return new WaitForSeconds(0.3f);
			LeanTween.value(gameObject, "updateValue0", 0.1f, 0.6f, 0.17f);
			LeanTween.value(gameObject, "updateValue1", 0.1f, 0.6f, 0.17f);
			yield return new WaitForSeconds(0.2f);
			LeanTween.value(gameObject, "updateValue0", 0.6f, 0.1f, 0.17f);
			LeanTween.value(gameObject, "updateValue1", 0.6f, 0.1f, 0.17f);
			// These 0.16 s waits are 0.01 s shorter than the tweens, so each swing starts just
			// before the previous one reaches its end value.
			yield return new WaitForSeconds(0.16f);
			LeanTween.value(gameObject, "updateValue0", 0.1f, 0.6f, 0.17f);
			LeanTween.value(gameObject, "updateValue1", 0.1f, 0.6f, 0.17f);
			yield return new WaitForSeconds(0.16f);
			LeanTween.value(gameObject, "updateValue0", 0.6f, 0.1f, 0.17f);
			LeanTween.value(gameObject, "updateValue1", 0.6f, 0.0f, 0.17f);
			yield return new WaitForSeconds(0.16f);
			LeanTween.value(gameObject, "updateValue0", 0.1f, 0.5f, 0.17f);
			yield return new WaitForSeconds(0.16f);
				
				}
        
        
        else if (sequence == Globals.Melon.Melonie) {
            
            
            // Melonie: a blink on the eye texture together with shape 0, then a cheer on shape 1.
            // Next comes a bite: the mouth closes and is replaced by the lips, which grow and
            // shrink, and the mouth returns before the cheer settles.
            LeanTween.value(gameObject, "updateMelonieBlink", 0, 0.32f, 0.15f);
            LeanTween.value(gameObject, "updateValue0", 0, 1, 0.15f);
            yield return new WaitForSeconds(0.3f);
            
            LeanTween.value(gameObject, "updateMelonieBlink", 0.32f, 0, 0.2f);
            LeanTween.value(gameObject, "updateValue0", 1, 0, 0.2f);
            yield return new WaitForSeconds(0.1f);
            
            //cheering
            LeanTween.value(gameObject, "updateValue1", 0, 1, 0.3f);            
            yield return new WaitForSeconds(0.5f);

            
            
           // eat
            LeanTween.value(gameObject, "updateMelonieMouthClose", 0, 1, 0.1f);
            // This callback sets the mouth's local Y, moving it to -0.02 here and back to 0 later.
            LeanTween.value(gameObject, "updateMelonieMouthForward", 0, -0.02f, 0.1f);
            yield return new WaitForSeconds(0.1f);         
           
                        
            // Only one of mouth and lips is active during the bite; Reset goes back to the mouth
            // shown and the lips hidden.
            melonieMouth.gameObject.SetActive(false);
            melonieLips.gameObject.SetActive(true);
            
                        
            LeanTween.value(gameObject, "updateMelonieLipsGrow", 0, 1, 0.2f);            
            yield return new WaitForSeconds(0.45f);
            
            LeanTween.value(gameObject, "updateMelonieLipsGrow", 1, 0, 0.2f);            
            yield return new WaitForSeconds(0.2f);
            
            melonieLips.gameObject.SetActive(false);
            melonieMouth.gameObject.SetActive(true);
            LeanTween.value(gameObject, "updateMelonieMouthClose", 1, 0, 0.1f);
            LeanTween.value(gameObject, "updateMelonieMouthForward", -0.02f, 0, 0.1f);
            
            //settle back down
            LeanTween.value(gameObject, "updateValue1", 1, 0, 0.1f);
            
            yield return new WaitForSeconds(0.2f);
                                    
        }
        
        else if (sequence == Globals.Melon.Gary) {
            
            //pause before going
            yield return new WaitForSeconds(0.2f);
            
             // Gary: after a 0.2 s pause, speed sets the tween length for four phases: 0.4 s, 0.2
             // s, 0.2 s, then 0.4 s. Every tween in a phase shares that length, so the face parts
             // move in step.
             float speed = 0.4f;
            
            //lean back with eyes closed and mouth open
            LeanTween.value(gameObject, "updateValue1", 0, 0.2f, speed);  
            LeanTween.value(gameObject, "updateValue0", 0, 0.5f, speed);
            
            LeanTween.value(gameObject, "updateGaryBlink", 0, 0.13f, speed);            
            LeanTween.value(gameObject, "updateGaryMouthClose", 0, 1f, speed);
            LeanTween.value(gameObject, "updateGaryDroolShrink", 0, 1f, speed);
            
            // Holds the lean for 0.7 s after its 0.4 s tweens finish.
            yield return new WaitForSeconds(1.1f);           
         
            speed = 0.2f;
            //thumbs up
            LeanTween.value(gameObject, "updateValue0", 0.5f, 0.3f, speed);
            
            LeanTween.value(gameObject, "updateGaryBlink", 0.13f, 0.1f, speed);            
            LeanTween.value(gameObject, "updateGaryMouthClose", 1f, 0.8f, speed);
            LeanTween.value(gameObject, "updateGaryDroolShrink", 1f, 0.8f, speed);
         
            // Waiting exactly speed lets the dip complete. The blink tweens then return each value
            // to its lean pose: 0.5, 0.13, 1 and 1.
            yield return new WaitForSeconds(speed);
		
			//blink     
			LeanTween.value(gameObject, "updateValue0", 0.3f, 0.5f, speed);
			
			LeanTween.value(gameObject, "updateGaryBlink", 0.1f, 0.13f, speed);            
			LeanTween.value(gameObject, "updateGaryMouthClose", 0.8f, 1f, speed);
			LeanTween.value(gameObject, "updateGaryDroolShrink", 0.8f, 1f, speed);
            
         
            //let down hands, sit up
			yield return new WaitForSeconds(0.6f);
   
            // Starts from the lean values the blink restored, after the 0.6 s wait, and ends every
            // value at 0, which is what Reset sets for Gary.
            speed = 0.4f;
            LeanTween.value(gameObject, "updateValue0", 0.5f, 0, speed);
            LeanTween.value(gameObject, "updateValue1", 0.2f, 0, speed);
            
            LeanTween.value(gameObject, "updateGaryBlink", 0.13f, 0, speed);            
            LeanTween.value(gameObject, "updateGaryMouthClose", 1f, 0f, speed);
            LeanTween.value(gameObject, "updateGaryDroolShrink", 1f, 0f, speed);
        
            yield return new WaitForSeconds(speed);
            	
        }
        
    }
    
    //update functions for animation
    void updateValue0(float val) {morpher.SetShapeWeight(0, val);}
    void updateValue1(float val) {morpher.SetShapeWeight(1, val);}
    void updateValue2(float val) {morpher.SetShapeWeight(2, val);}

    /// <summary>
    /// The blink callbacks scroll the eye material's main texture vertically by val, keeping the
    /// horizontal offset at 0.
    /// </summary>
    void updateMelonieBlink (float val) {melonieBlinkingEye.material.SetTextureOffset("_MainTex", new Vector2(0,val));}
    void updateMelonieMouthClose (float val) {melonieMouth.SetShapeWeight(0, val);}
    void updateMelonieMouthForward (float val) {
        Vector3 pos = melonieMouth.transform.localPosition;
        pos.y = val;
        melonieMouth.transform.localPosition = pos;
    }
    
    
    void updateMelonieLipsGrow (float val) {melonieLips.SetShapeWeight(0, val);}

    void updateGaryBlink (float val) {garyEyeLids.material.SetTextureOffset("_MainTex", new Vector2(0,val));}    
    void updateGaryMouthClose (float val) {garyMouth.SetShapeWeight(0, val);}
    void updateGaryDroolShrink (float val) {garyDrool.SetShapeWeight(0, val);}
    
    
    
    
    
    /// <summary>
    /// Snaps directly to the rest pose through the same callbacks the tweens use, with no tweening.
    /// Each value matches where that melon's timeline ends, for example Spike's weight 0 at 0.5 and
    /// Oscar's weight 2 at 0.2.
    /// </summary>
    public void Reset()
	{
        audio.Stop();

        if(sequence == Globals.Melon.Oscar)            
        {  
            updateValue0(0);
            updateValue1(0);
            updateValue2(0.2f);
            
        }
         
        else if(sequence == Globals.Melon.Spike)
				{
				
						updateValue0(0.5f);
						updateValue1(0f);
				
				}
             
        else if (sequence == Globals.Melon.Melonie) {             
            updateMelonieBlink(0);
            updateValue0(0);
            updateValue1(0);
            
            updateMelonieMouthClose(0);
            updateMelonieLipsGrow(0);
            updateMelonieMouthForward(0);
            
            melonieLips.gameObject.SetActive(false);
            melonieMouth.gameObject.SetActive(true);
            
        }
        
        else if (sequence == Globals.Melon.Gary) {   
            updateValue0(0);
            updateValue1(0);
            
            updateGaryBlink(0);
            updateGaryMouthClose(0);
            updateGaryDroolShrink(0);
        }

    }
   
}
