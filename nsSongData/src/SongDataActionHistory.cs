/*
 * Keeps a list of user actions on song data, each wrapping one object such as a chord DataTable,
 * plus an index into that list. AddChordChange wraps the given chord table in an action and
 * inserts it at that index.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace nsSongData
{
    class SongDataActionHistory
    {
        private void AddChordChange(DataTable dtChords)
        {
            if(currentActionPos == -1)
            {
                currentActionPos = 0;
            }
            else if(currentActionPos > 0)
            {
                for (int i = 0; i < currentActionPos - 1; i++)
                {

                }                
            }


            actionList.Insert(currentActionPos,(new SongChordsUserAction(dtChords)));
        }

        List<SongDataUserAction> actionList = new List<SongDataUserAction>();
        /// <summary>
        /// Starts at -1, meaning nothing has been recorded yet; the first AddChordChange sets it to
        /// 0 before inserting.
        /// </summary>
        int currentActionPos = -1;

    }

    class SongDataUserAction
    {
        protected Object obj;
    }

    class SongInfoUserAction : SongDataUserAction
    {

    }

    class SongChordsUserAction : SongDataUserAction
    {
        internal SongChordsUserAction(DataTable dt)
        {
            this.obj = dt;
        }
    }

}
