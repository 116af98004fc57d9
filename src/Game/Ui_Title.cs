namespace Game
{
    /// <summary>Title screen: start runs the saved stage (the first when past the data).</summary>
    public class Ui_Title : Ui_Generic
    {
        public void ui_btnStart()
        {
            int index = Game_SaveLoad.sStayLevelIndex;
            Game_Level.change(Vals.Inst.getLevelData(index) == null ? 0 : index, true);
            ui_destroy();
        }
    }
}
