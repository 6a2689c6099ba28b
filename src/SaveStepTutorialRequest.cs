/*
 * Sends the tutorial step to save as a single int. On success, the step the server echoes back
 * becomes the local player's StepTutorial.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class SaveStepTutorialRequest : SGSFBaseRequest {

	private int stepTutorial;

	public SaveStepTutorialRequest(int _stepTutorial) : base (SGSFRequestType.SAVE_STEP_TUTORIAL)
	{
		this.stepTutorial = _stepTutorial;
	}

	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
		body.AddInt (this.stepTutorial);
	}
}

public class SaveStepTutorialResponse : SGSFBaseResponse
{
	public int stepTutorial;

	public SaveStepTutorialResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		if (ErrorCode == 0)
		{
			this.stepTutorial = body.GetInt(0);

			// Both the manager instance and the local player are checked, so the reply is dropped
			// quietly when either is missing.
			if (SGPlayersManager.Instance != null && SGPlayersManager.Instance.PlayerMe != null)
			{
				SGPlayersManager.Instance.PlayerMe.Property.StepTutorial = this.stepTutorial;
			}
		}
	}

}
