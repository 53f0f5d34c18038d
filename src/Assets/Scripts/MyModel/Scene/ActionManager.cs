/*
 * Collects the Action components of scene objects, each tied to the ActionResolver found on its
 * root object, and reacts to the resolver's static events. When ActionResolver raises
 * OnAllResolved or OnResolvedUnusedAction, the pie menu is closed and an alert is shown with both
 * Alert handlers attached. Whichever of OK or Cancel fires detaches both handlers, and OK also
 * reopens the pie menu's "action" view. Registered actions are looked up by id and can be
 * forgotten with destroyAll.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class MyModel{

	public partial class Scene{

		public class ActionManager {

                        private bool                   _allResolved;

                        private MyModel                _model;
                        private MyModel.Scene          _scene;
			private List<Action>           _listAction;

			public ActionManager (MyModel model, MyModel.Scene scene) {
                                _model               = model;
				_scene               = scene;
                                _allResolved         = false;
				_listAction          = new List<Action>();
                                // The resolver events are static, so this one subscription covers
                                // every ActionResolver rather than a single instance.
                                ActionResolver.OnAllResolved += onAllActionResolved;
                                ActionResolver.OnResolvedUnusedAction += onResolvedUnusedAction;
			}

			/// <summary>
			/// Both alert handlers remove both subscriptions, so a later alert only calls back here
			/// if one of the resolver handlers subscribes again.
			/// </summary>
			public void onCancelAlert () {
                                Alert.OnCancel -= onCancelAlert;
                                Alert.OnOk     -= onOkAlert;
			}
			public void onOkAlert () {
                                Alert.OnCancel -= onCancelAlert;
                                Alert.OnOk     -= onOkAlert;
                                _model.pieMenu.open("action", _model.pieMenu.viewToDisplay);
                        }
			public void onAllActionResolved (ActionResolver resolver) {
                                Alert.OnCancel += onCancelAlert;
                                Alert.OnOk     += onOkAlert;
                                _model.pieMenu.close();
                                _model.alert.display("action.resolved", true, null, Internationalisation.get("action.ok"));
                        }
			/// <summary>
			/// Same flow as onAllActionResolved, but the alert gets two button labels instead of
			/// one.
			/// </summary>
			public void onResolvedUnusedAction (Action action) {
                                Alert.OnCancel += onCancelAlert;
                                Alert.OnOk     += onOkAlert;
                                _model.pieMenu.close();
                                _model.alert.display("action.not_resolved", true, Internationalisation.get("action.retry"), Internationalisation.get("action.observe"));
                        }

                        public void registerAction (ActionResolver resolver, GameObject gObj) {
                                Action[] actions = gObj.GetComponents<Action>();
                                foreach (Action action in actions) {
                                        action.resolver = resolver;
                                        _listAction.Add(action);
                                }
                        }
                        /// <summary>
                        /// Does nothing unless gObj itself carries an ActionResolver. That resolver
                        /// is given to the Action components on gObj and on its direct children
                        /// only, because the transform loop does not descend further, so a
                        /// grandchild's actions are not registered.
                        /// </summary>
                        public void registerAllAction (GameObject gObj) {
                                ActionResolver       resolver;
                                if ((resolver = gObj.GetComponent<ActionResolver>()) == null) return;
                                registerAction (resolver,gObj);
                                foreach (Transform child in gObj.transform) {
                                        if (child.gameObject.GetComponent<Action>()) {
                                                registerAction(resolver, child.gameObject);
                                        }
                                }
			}
                        /// <summary>
                        /// Linear scan. With duplicate ids the first registered action wins, and
                        /// null means no match.
                        /// </summary>
                        public Action findById (int id) {
                                foreach (Action action in _listAction) {
                                        if (action.id == id) return action;
                                }
                                return null;
                        }
			/// <summary>
			/// Only forgets the registrations; the resolver set on each Action stays assigned.
			/// </summary>
			public void destroyAll () {
				_listAction.Clear();
			}

                        public int count { get { return _listAction.Count; } }
                        /// <summary>
                        /// Returns the live list, so changes made through it affect findById and
                        /// count.
                        /// </summary>
                        public List<Action> listAction { get { return _listAction; } }

		}

	}
}
