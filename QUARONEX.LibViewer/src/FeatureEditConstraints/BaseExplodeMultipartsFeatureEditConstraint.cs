using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.FeatureEditConstraints {

	/// <summary>
	/// Base of feature edit constraints that allow exploding multipart features.
	/// </summary>
	public abstract class BaseExplodeMultipartsFeatureEditConstraint: BaseFeatureEditConstraint {
		private bool explodeMultiparts;
		protected readonly MapViewerManager main;
		protected readonly FeatureTable featureClass;
		protected bool editing;

		/// <summary>
		/// Gets or sets if parts of multipart features should be exploded into seperate features.
		/// </summary>
		public bool ExplodeMultiparts {
			get { return explodeMultiparts; }
			set {
				if(explodeMultiparts != value) {
					explodeMultiparts = value;
					// Turning the option on means existing multipart features may now violate the
					// constraint, so the layer has to be checked again. Turning it off leaves the
					// check result as it is.
					if(explodeMultiparts)
						ConsistencyChecked = false;
				}
			}
		}

		/// <param name="main">The LibViewer MapViewerManager. Has to be set to allow selecting modified features.</param>
		/// <param name="featureClass">The layer this constraint should be attached to.</param>
		protected BaseExplodeMultipartsFeatureEditConstraint(MapViewerManager main, FeatureTable featureClass) {
			this.featureClass = featureClass;
			this.main = main;
		}

		public override void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry) {
			if(editing)
				return;
			// Set before fixing so the geometry edits made by the fix do not re-enter this method.
			// The finally block resets it even if the fix throws.
			editing = true;
			try {
				PrepareGeometryChangedCheck(changedFeature, oldGeometry);
				UniqueList<FeatureRow> createdFromThisFeatures = new UniqueList<FeatureRow>();
				UniqueList<FeatureRow> otherChangedFeatures = new UniqueList<FeatureRow>();
				// The base implementation always returns false, so this message only appears for
				// derived constraints that report violations.
				if(FixGeometryIfNeeded(changedFeature, oldGeometry, createdFromThisFeatures, otherChangedFeatures))
					main.ShowMessage(ResLibViewerStrings.Feature_violated_the_constraints_, 2000);
				foreach(FeatureLayer l in FeatureLayers)
					l.SetFeatureSelection(true, false, createdFromThisFeatures);
			} catch(Exception ex) {
				GlobalLog.LogError(ex);
			} finally {
				editing = false;
			}
		}

		/// <summary>
		/// Checks the feature for constraint violations and fixes them if required.
		/// </summary>
		/// <param name="feature">The feature whose geometry changed.</param>
		/// <param name="oldGeometry">The old geometry of the feature.</param>
		/// <param name="createdFromThisFeatures">Features created originally from the changed feature.</param>
		/// <param name="otherChangedFeatures">Features modified while fixing the violations.</param>
		/// <returns>Indicates if violations have been found.</returns>
		protected virtual bool FixGeometryIfNeeded(FeatureRow feature, DGeometry oldGeometry, UniqueList<FeatureRow> createdFromThisFeatures, UniqueList<FeatureRow> otherChangedFeatures) {
			var changedGeometry = feature.Geometry;
			if(changedGeometry == null)
				return false;
			// A GeometryCount above 1 marks a multipart geometry; single-part geometries are left
			// untouched.
			if(ExplodeMultiparts && changedGeometry.GeometryCount > 1)
				createdFromThisFeatures.AddRange(ExplodeMultipartFeature(feature));
			return false;
		}

		protected virtual bool CheckFeature(FeatureRow feature) {
			if(feature.Geometry != null) {
				var geom = feature.Geometry;
				// Uses the same test as FixGeometryIfNeeded, so the check reports exactly what the
				// fix would change.
				if(ExplodeMultiparts && geom.GeometryCount > 1)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Is called before the consistency is checked and can be overriden in derived members to trigger certain preparations.
		/// </summary>
		protected virtual void PrepareConsistencyCheck() {
		}

		/// <summary>
		/// Is called before <see cref="GeometryChanged"/> is called to check the layer for violations and can be overriden in derived members
		/// to trigger certain preparations.
		/// </summary>
		protected virtual void PrepareGeometryChangedCheck(FeatureRow changedFeature, DGeometry oldGeometry) {
		}

		public override bool? CheckConsistency() {
			if(ConsistencyChecked)
				return true;
			//no need to check - as this constraint is dynamic it keeps working if a user modifies features
            var res = MessageBoxEx.Show(ResLibViewerStrings.Check_for_existing_violations_,
                                              ToString(), MessageBoxExButtons.YesNo, MessageBoxExIcon.Question);
            if(res == MessageBoxExResult.No) {
				ShowExistingViolationsMayNotBeDetectedMsg();
                return null;
            }
            //search for features which have to be modified to fulfil the constraint
            bool hasProblems = false;
			using(ProcessInfo.Create(out var pi, this.ToString())) {
				using(var progress = pi.Pbc?.Create(this.ToString(), ProgressStyle.Marquee)) {
					PrepareConsistencyCheck();
                    double currentRowIndex = 0;
                    double maxRowIndex = featureClass.Rows.Count;
                    foreach(var feature in featureClass.ValidFeatures) {
						if(CheckFeature(feature)) {
							hasProblems = true;
							// A single violation is enough to ask the user; the full fix pass
							// below walks all features again anyway.
							break; //stop searching further - we just wanted to know if there are some problems
						}
						// Progress is a fraction of the row count; for example, the 50th feature
						// of 200 rows gives 0.25.
						progress?.SetProgress(currentRowIndex++ / maxRowIndex);
                        if(pi.Canceled) {
							ShowExistingViolationsMayNotBeDetectedMsg();
                            return null;
                        }
                    }
				}
            }
            if(!hasProblems) {
                main.ShowMessage(ResLibViewerStrings.Nothing_found_, 2000);
                ConsistencyChecked = true;
                return true;
            }
            var res2 = MessageBoxEx.Show(ResLibViewerStrings.This_layer_already_contains_features_violating_the_constraints_ + Environment.NewLine +
                                              ResLibViewerStrings.Should_the_violations_be_fixed_automatically_, ToString(), MessageBoxExButtons.YesNo, MessageBoxExIcon.Error);
            if(res2 == MessageBoxExResult.No) {
				ShowExistingViolationsMayNotBeDetectedMsg();
				return null;
			}
			ConsistencyCheckedInThisSession = true;
            editing = true;
            main.BeginUpdate();
            try {
				using(ProcessInfo.Create(out var pi, this.ToString())) {
					using(var progress = pi.Pbc?.Create(ToString(), ProgressStyle.Continuous)) {
						//have to repeat the checks in case a user interrupts the actions, or an action causes further violations
						var checkFeatures = new UniqueList<FeatureRow>();
						checkFeatures.AddRange(featureClass.ValidFeatures);
						do {
							// Features deleted or made invalid by an earlier fix are skipped. When
							// no valid feature is left, everything has been fixed and the loop
							// ends with success.
							var feature = checkFeatures.FirstOrDefault(f => f.IsValid());
							if(feature == null) {
								//tell other users that the layer has been updated so that they don't have to recheck the whole layer
								featureClass.UndoRedoManager.AddUndo(new QUARONEX.LibGo.Data.Feature.UndoRedo.ConsistencyCheckedUndoOperation(featureClass, false));
								ConsistencyChecked = true;
								return true;
							}
							var createdFromThisFeatures = new UniqueList<FeatureRow>();
							var otherChangedFeatures = new UniqueList<FeatureRow>();
							FixGeometryIfNeeded(feature, null, createdFromThisFeatures, otherChangedFeatures);
							//check from which features the created ones originate from and check those features again as well
							checkFeatures.AddRange(createdFromThisFeatures.Where(f => f.IsValid()));
							checkFeatures.AddRange(otherChangedFeatures.Where(f => f.IsValid()));
							//don't check this one more, we made sure that it is fixed
							checkFeatures.Remove(feature);
						} while(!pi.Canceled);
						ShowExistingViolationsMayNotBeDetectedMsg();
						return null;
					}
				}
            } catch(Exception ex) {
                GlobalLog.LogError(ex);
				// An error returns false, while null means the user declined or cancelled.
				return false;
            } finally {
                // This also runs on the early returns inside the loop, so updating is always
                // resumed and editing is always reset.
                main.EndUpdate();
                editing = false;
            }
        }

		protected void ShowExistingViolationsMayNotBeDetectedMsg() {
			// The message box is keyed by the concrete constraint type, so "do not show again" is
			// stored separately for each type.
			var msg = WinFormsMessageBoxManager.CreateMessageBox(this.GetType().ToString());
			msg.AllowSaveResponse = true;
			msg.UseSavedResponse = true;
			msg.Text = ResLibViewerStrings.Existing_violations_may_not_be_detected_while_editing_the_features_;
			msg.Icon = MessageBoxExIcon.Warning;
			msg.Caption = ToString();
			msg.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
			msg.ShowDialog();
		}

		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
			base.ExportToXml(exportSettings, xmlNode);
			XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "ExplodeMultiParts", ExplodeMultiparts);
		}

		/// <summary>
		/// Splits a multipart feature into single part features.
		/// </summary>
		/// <param name="feature">The multipart feature to split into its parts.</param>
		/// <returns>The new single feature parts.</returns>
		public static List<FeatureRow> ExplodeMultipartFeature(FeatureRow feature) {
			var createdFromThisFeatures = new List<FeatureRow>();
			// The original feature is always the first entry, even when nothing is split.
			createdFromThisFeatures.Add(feature);
			if(feature.IsValid() && feature.Geometry.IsMultiPart()) {
				int partIndex = 0;
				foreach(var part in feature.Geometry.ExplodeMultiPart()) {
					// The first part replaces the geometry of the original feature, so that
					// feature keeps its identity. Each further part becomes a new feature with
					// copied attributes. For example, 3 parts give the original plus 2 new
					// features, and a returned list of 3.
					if(partIndex++ == 0) {
						feature.Geometry = part;
					} else {
						FeatureRow f = feature.FeatureTable.CreateAndAttachNewFeature();
						FeatureTableHelpers.CopyAttributes(feature, f);
						f.Geometry = part;
						createdFromThisFeatures.Add(f);
					}
				}
			}
			return createdFromThisFeatures;
		}

		/// <summary>
		/// Gets the layers that this constraint is attached to.
		/// </summary>
		protected IEnumerable<FeatureLayer> FeatureLayers {
			get {
				foreach(FeatureLayer l in main.FeatureLayers) {
					// Several layers can show the same table, and all of them are yielded.
					if(l.FeatureTable == featureClass)
						yield return l;
				}
			}
		}
	}
}
