///<summary>
///  Interface provide a blueprint for any class that implements a popup panel.
///</summary>
public interface IPopupPanel  {
        
    ///<summary>
    ///  Event triggered when the popup OK (victory/continue) button is pressed.
    ///</summary>
    void OnPopupOkEvent();
        
    ///<summary>
    ///  Event triggered when the popup NO (defeat/negative button is pressed.
    ///</summary>
    void OnPopupNoEvent();

    ///<summary>
    ///  Event triggered when the popup CANCEL (return/dismiss) button is pressed.
    ///</summary>
    void OnPopupCancelEvent();
}
