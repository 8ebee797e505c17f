/*
 * Tracks whether a tutorial modal is open and forwards clicks and checkpoints to it. The stage
 * number is read from the user's status on every access, and a nonzero stage means a tutorial
 * exists. Start opens the modal through ModalService and keeps it until its EndEvent fires.
 * standby reports a tutorial that is pending but not yet opened.
 */
using DG.Tweening;
using Brirezo.Core;
using Brirezo.Tutorial;
using Or.DI;

namespace Brirezo.Services
{
    public class TutorialService : IService
    {
        private ModalTutorial _tutorial = null;

        public TutorialService() {}

        /// <summary>
        /// チュートリアルの指示待ち
        /// </summary>
        public bool standby
        {
            get
            {
                // Example: tutorialStage 3 with no open modal gives exists true and already false,
                // so standby is true; once Start has run, standby is false.
                return (this.exists == true && this.already == false);
            }
        }

        /// <summary>
        /// チュートリアルはストックしている？
        /// </summary>
        public bool already
        {
            get
            {
                return (this._tutorial != null);
            }
        }

        /// <summary>
        /// チュートリアルがある？
        /// </summary>
        public bool exists
        {
            get
            {
                return (this.currentStage != 0);
            }
        }

        public int currentStage
        {
            get
            {
                UserService user = Container.Get<UserService>();
                // UserService.status is null before the first UpdateUser that carries a status and
                // after Logout, so this getter needs a prior update.
                return user.status.tutorialStage;
            }
        }

        public void Start()
        {
            this._tutorial = Container.Get<ModalService>().OpenTutorial();
            this._tutorial.EndEvent += this.OnEnd;
        }

        private void OnEnd()
        {
            Container.Get<ModalService>().CloseTutorial();
            // Clearing the reference sets already back to false, so OnClick and OnCheckPoint stop
            // forwarding and standby can report the next stage.
            this._tutorial = null;
        }

        public void OnClick()
        {
            if (this._tutorial != null)
            {
                this._tutorial.OnClick();
            }
        }

        public void OnCheckPoint()
        {
            if (this._tutorial != null)
            {
                this._tutorial.OnCheckPoint();
            }
        }
    }
}
