/*
 * Controls the social screen's effect on the shared profile bar. The bar slides out both while the
 * view is showing and once it is shown. When the view hides, the bar slides back in, unless
 * navigation is heading to the tournament view. Each call does something only when the navigation
 * and profile-bar singletons are available.
 */
using System;
using UnityEngine;

using IXBERO.UI;

using MELROREN.UI.TabSystem;
using MELROREN.Properties;

namespace MELROREN.UI
{
    public class SocialViewController : ViewController
    {
        [SerializeField] private TabView tabs;

        public override ViewType Type {
            get {
                return ViewType.Social;
            }
        }

        protected override void OnShowing( ) {
            base.OnShowing();
            UIBehaviourSingleton<NavigationController>.DoWith( (nav) => {
                UIBehaviourSingleton<ProfileBarPresenter>.DoWith( (bar) => {
                    bar.SlideOut( );
                } );
            } );
        }

        protected override void OnShown( ) {
            base.OnShown(); 
            UIBehaviourSingleton<NavigationController>.DoWith( (nav) => {
                UIBehaviourSingleton<ProfileBarPresenter>.DoWith( (bar) => {
                    bar.SlideOut( );
                } );
            } );
        }

        protected override void OnHiding( ) {
            base.OnHiding();
            UIBehaviourSingleton<NavigationController>.DoWith( (nav) => { // slide in current profile if not leading into tournmentview
                // Leaving for the tournament view keeps the bar hidden.
                if( !( nav.TargetView is TournamentViewController) ) {
                    UIBehaviourSingleton<ProfileBarPresenter>.DoWith( (bar) => {
                        bar.SlideIn( );
                    } );
                }
            } );
        }
    }
}
