// Stand-in for the Game Center plug-in's GameCenterScore (a type only: src lists scores it is handed, and nothing hands any here).
public class GameCenterScore
{
}
