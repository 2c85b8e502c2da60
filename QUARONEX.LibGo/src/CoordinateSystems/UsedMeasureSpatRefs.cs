/*
 * Collects the distinct spatial references met while measuring, plus a flag for ellipsoidal
 * measuring, and turns them into a display text. The first reference sits in single; a second
 * distinct one moves it into list and clears single, so the two are never both set. Merging
 * another instance runs each of its references through Add, so the same distinct check applies.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;


namespace QUARONEX.LibGo.CoordinateSystems
{
    public class UsedMeasureSpatRefs
    {
        bool ellipsoidal;
        ISpatRef? single;
        List<ISpatRef>? list;

        /// <summary>
        /// Becomes null once a second distinct reference has been added.
        /// </summary>
        public ISpatRef? SingleOrDefault => single;

        public UsedMeasureSpatRefs(ISpatRef single) {
            this.single = single;
        }

        public UsedMeasureSpatRefs() {
        }

        public void AddEllipsoidal() {
            ellipsoidal = true;
        }

        public void Add(ISpatRef spatRef) {
            if (spatRef == null)
                return;

            if (list == null && single == null) {
                single = spatRef;
                return;
            }

            bool isEqual = false;
            if (list == null)
                isEqual = IsSpatRefEqual(single, spatRef);
            else
                foreach (var x in list) {
                    if (IsSpatRefEqual(x, spatRef)) {
                        isEqual = true;
                        break;
                    }
                }

            if (!isEqual) {
                if (list == null) {
                    list = new List<ISpatRef>(2);
                    list.Add(single!);
                    single = null;
                }

                list.Add(spatRef);
            }
        }

        public void Add(UsedMeasureSpatRefs? other) {
            if (other == null)
                return;

            ellipsoidal |= other.ellipsoidal;
            if (other.list != null)
                foreach (var x in other.list)
                    Add(x);
            else if (other.single != null)
                Add(other.single);
        }

        /// <summary>
        /// Compares by reference, so two distinct objects describing the same system are both kept.
        /// </summary>
        private static bool IsSpatRefEqual(ISpatRef? a, ISpatRef? b) {
            return a == b;
        }

        private static string GetSpatRefName(ISpatRef spatRef) {
            return spatRef.Name.Replace("_", " ");
        }

        /// <summary>
        /// The ellipsoidal label comes first. Example: ellipsoidal with single named Zone_A gives
        /// the Ellipsoidal resource text followed by ", Zone A".
        /// </summary>
        public string GetSpatRefNames() {
            string names = string.Empty;
            if (ellipsoidal)
                names = ResLibGoDataStrings.Ellipsoidal;
            if (single != null) {
                if (string.IsNullOrEmpty(names))
                    names = GetSpatRefName(single);
                else
                    names += ", " + GetSpatRefName(single);
            } else if (list != null) {
                var lNames = new UniqueList<string>();
                if (!string.IsNullOrEmpty(names))
                    lNames.Add(names);

                foreach (var x in list)
                    lNames.Add(GetSpatRefName(x));

                names = string.Join(", ", lNames);
            }

            return names;
        }

        public string GetDescription(ISpatRef? mapSpatRef) {
            string names = GetSpatRefNames();
            // With nothing collected, the map's own reference names the description; if that is
            // null too, the result stays empty and gets no prefix.
            if (string.IsNullOrEmpty(names) && mapSpatRef != null)
                names = GetSpatRefName(mapSpatRef);

            if (!string.IsNullOrEmpty(names)) {
                names = ResLibGoDataStrings._in + " " + names;
            }

            return names;
        }
    }
}
