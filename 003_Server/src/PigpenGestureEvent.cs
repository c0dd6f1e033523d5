/*
 * Turns tap and drag gestures in the pigpen scene into pet actions. A tap on an egg opens the egg
 * menu, a tap on a hatched pet switches to the pet-intro scene, and a drag moves a floating
 * template that can be dropped onto another pet. Input is ignored unless the current scene is
 * "Pigpen" and has finished loading. A drag is tracked across calls through LgPigpen.lastHit,
 * which the Started phase sets, Updated and Ended read, and Ended clears. Screen positions are
 * turned into UI-root units with mRoot's pixel size adjustment.
 */
using UnityEngine;
using System.Collections;

public class PigpenGestureEvent : MonoBehaviour
{
    private UIRoot mRoot;
    /// <summary>
    /// Waits until the end of the first frame before looking up the UIRoot above the template, so
    /// mRoot stays null until then.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        mRoot = NGUITools.FindInParents<UIRoot>(LgPigpen.template.gameObject);
    }
    private void OnTap(TapGesture gesture)
    {
        if (Game.CurrentSceneName != "Pigpen" || !Game.CurrentScene.Loaded)
            return;
        
        // The Egg layer is tested first, so an egg takes priority over a Player-layer collider on
        // the same ray, and a miss on both layers hides the egg menu.
        Ray r = Camera.main.ScreenPointToRay(gesture.Position);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, Camera.main.farClipPlane, (1 << LayerMask.NameToLayer("Egg"))))
        {
            DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
			if (pet != null)
			{
				LgPigpen.ShowEggMenu(hit.collider.transform, pet.key, mRoot.pixelSizeAdjustment);
			}
        }
        else if(Physics.Raycast(r, out hit, Camera.main.farClipPlane, (1 << LayerMask.NameToLayer("Player"))))
        {
            DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
			if (pet != null)
			{
				Common.PetInfo info = Global.Host.FindFormHoldPets(pet.key);
				// Pets missing from the host's held pets, and pets still in the egg state, do not
				// open the intro scene.
				if (info == null || info.eggState)
					return;
					LgPetIntro.selectPet = pet.key;
					Game.ChangeScene("PetIntro");
			}
        }
        else
            LgPigpen.HideEggMenu();
    }
    private void OnDrag(DragGesture gesture)
    {
        if (Game.CurrentSceneName != "Pigpen" || !Game.CurrentScene.Loaded)
            return;

        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            Ray r = Camera.main.ScreenPointToRay(gesture.Position);
            RaycastHit hit;
            // The UI hit is checked before the world raycast, so a UI pet slot wins over a 3D pet
            // under the same point, and lastHit.ui records which of the two the drag began from.
            if (UICamera.Raycast(gesture.Position, out hit))
            {
                DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
                if (pet == null) return;

                LgPigpen.lastHit = pet;
                LgPigpen.lastHit.ui = true;
                // Offset from the screen centre, scaled to UI units. For example, on a 1280x720
                // screen a touch at (740, 460) becomes (100, 100) before scaling.
                Vector2 position = (gesture.Position - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)) * mRoot.pixelSizeAdjustment;
                LgPigpen.ShowTemplate(position, LgPigpen.lastHit.key, LgPigpen.lastHit.feed);
            }
            else if (Physics.Raycast(r, out hit, Camera.main.farClipPlane, (1 << LayerMask.NameToLayer("Player"))))
            {
                DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
                if (pet == null) return;
                Common.PetInfo info = Global.Host.FindFormHoldPets(pet.key);
			    if (info == null || info.eggState)
				    return;
                // A pet with role ID 1001 cannot be dragged: a message is shown and no drag
                // starts.
                if (info.roleID == 1001)
                {
                    LgMessageBox.Show("【[ff0000]瓜哥[-]】我喜欢第一的位置！", string.Empty, string.Empty);
                    return;
                }

                LgPigpen.lastHit = pet;
                LgPigpen.lastHit.ui = false;
                Vector2 position = (gesture.Position - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)) * mRoot.pixelSizeAdjustment;
                LgPigpen.ShowTemplate(position, LgPigpen.lastHit.key, LgPigpen.lastHit.feed);
            }
        }
        else if (LgPigpen.lastHit != null)
        {
            if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                LgPigpen.template.gameObject.SetActive(false);

                RaycastHit hit;
                // On release, a different pet under the finger receives Drop, and a drop onto the
                // dragged pet itself does nothing. World pets are only drop targets when the
                // dragged pet has feed set; otherwise the dragged pet is released.
                if (UICamera.Raycast(gesture.Position, out hit))
                {
                    DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
                    if (pet != null && LgPigpen.lastHit != pet)
                        pet.Drop();
                }
                else if(LgPigpen.lastHit.feed)
                {
                    Ray r = Camera.main.ScreenPointToRay(gesture.Position);
                    if (Physics.Raycast(r, out hit, Camera.main.farClipPlane, (1 << LayerMask.NameToLayer("Player"))))
                    {
                        DragDropPet pet = hit.collider.GetComponent<DragDropPet>();
                        if (pet != null && LgPigpen.lastHit != pet)
                            pet.Drop();
                    }
                }
                else
                    LgPigpen.lastHit.Release();

				// Clearing lastHit ends the drag, so Updated phases that follow are ignored until
				// a new Started phase.
				LgPigpen.lastHit = null;
            }
            else if (gesture.Phase == ContinuousGesturePhase.Updated)
            {
                // The template follows the finger by adding each scaled per-update delta rather
                // than recomputing from the absolute touch position.
                LgPigpen.template.localPosition += (Vector3)gesture.DeltaMove * mRoot.pixelSizeAdjustment;
            }
        }
    }
}
